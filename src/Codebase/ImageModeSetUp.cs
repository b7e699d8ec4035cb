/*
 * Applies the image type and fill method chosen in the inspector to the image at Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class ImageModeSetUp : MonoBehaviour {

	public Image image;
	public Image.Type imageType;
	public Image.FillMethod imageFillMethod;

	// Use this for initialization
	void Start () {
		image.type = imageType;
		image.fillMethod = imageFillMethod;
	}
}
