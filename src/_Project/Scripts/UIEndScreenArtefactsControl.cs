/*
 * Holds inspector references for one artifact entry: count text, image and frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIEndScreenArtefactsControl : MonoBehaviour {

    public Text numberText;
    public Image artefactImage;
    public RectTransform frame;
}
