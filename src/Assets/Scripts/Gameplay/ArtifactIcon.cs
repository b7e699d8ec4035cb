/*
 * Init shows the shared icon sprite for the artifact's rarity.
 */
using UnityEngine.UI;
using UnityEngine;

public class ArtifactIcon : MonoBehaviour
{
	public Image icon;

	public void Init(Artifact a)
	{
		icon.sprite = SharedImagesManagerEx.Instance.GetArtifactIcon(a.rarity);
	}
}
