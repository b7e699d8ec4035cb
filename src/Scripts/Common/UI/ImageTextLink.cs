/*
 * Groups one Image reference and one Text reference on a single component.
 */
using UnityEngine;
using UnityEngine.UI;

public class ImageTextLink : MonoBehaviour
{
    public Image Img;
    public Text Txt;
}
