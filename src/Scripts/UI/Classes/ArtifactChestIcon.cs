/*
 * Holds the image that the chest popup sets to an artifact's rarity icon.
 */
using UnityEngine;
using UnityEngine.UI;

public class ArtifactChestIcon : MonoBehaviour
{
	public Image artifactImage;
}
