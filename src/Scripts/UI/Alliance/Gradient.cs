/*
 * Holds a top and a bottom colour, white and black by default.
 */
using UnityEngine;

public class Gradient : MonoBehaviour
{
	public Color topColor = Color.white;
	public Color bottomColor = Color.black;
}
