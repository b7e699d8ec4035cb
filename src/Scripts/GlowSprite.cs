using UnityEngine;
using UnityEngine.UI;

public class GlowSprite : MonoBehaviour {
	public Image[] images;
	
	public Color color;
	
	// Use this for initialization
	void Start () {
		SetColor(color);
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	/// <summary>
	/// A null images array only stores the color.
	/// </summary>
	public void SetColor(Color aColor){
		color = aColor;
		if(images != null){
			foreach(Image im in images){
				im.color = color;
			}
		}
	}
}
