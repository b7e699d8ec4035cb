/*
 * Plain holder that pairs an image and a toggle with an integer id.
 */
using UnityEngine;
using UnityEngine.UI;

public class ColorToggle
{
    public Image img;
    public Toggle tgl;
    public int id;
}
