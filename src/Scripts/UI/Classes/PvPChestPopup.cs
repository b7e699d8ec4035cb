/*
 * Fills the PvP chest popup with icons for the artifacts and titan pieces passed in. Each icon is
 * cloned from a template object and placed in the template's parent grid.
 */
using UnityEngine;
using System.Collections.Generic;

public class PvPChestPopup : MonoBehaviour
{
	public GameObject artifactGridElementObj;
	public GameObject pieceGridElementObj;
	
	bool _initiated;

	void OnDestroy()
	{
		artifactGridElementObj = null;
		pieceGridElementObj = null;
	}

	public void Init(List<PlayerTitanPart> pieces, List<Artifact> artifacts)
	{
		// Only the first call builds icons. Later calls return at once, so reopening the popup
		// with other lists keeps the first icons.
		if (_initiated)
			return;
		
		_initiated = true;
		
		if (artifacts != null)
		{
			foreach (Artifact art in artifacts)
			{
				// Null entries in either list are skipped and get no icon.
				if (art == null)
					continue;
				
				// Each clone takes the template's parent and is then reset to unit scale, because
				// reparenting keeps the world scale. It is also activated explicitly.
				GameObject artIcon = ObjectsInstantiator.LoadObject(artifactGridElementObj, artifactGridElementObj.transform.position, artifactGridElementObj.transform.rotation);
				artIcon.transform.SetParent(artifactGridElementObj.transform.parent);
				artIcon.transform.localScale = Vector3.one;
				artIcon.SetActive(true);
				
				ArtifactChestIcon artIconScript = artIcon.GetComponent<ArtifactChestIcon>();
				artIconScript.artifactImage.sprite = SharedImagesManagerEx.Instance.GetArtifactIcon(art.rarity);
			}
		}
		
		if (pieces != null)
		{
			foreach (PlayerTitanPart piece in pieces)
			{
				if (piece == null)
					continue;
				GameObject pieceIcon = ObjectsInstantiator.LoadObject(pieceGridElementObj, pieceGridElementObj.transform.position, pieceGridElementObj.transform.rotation);
				pieceIcon.transform.SetParent(pieceGridElementObj.transform.parent);
				pieceIcon.transform.localScale = Vector3.one;
				pieceIcon.SetActive(true);
				
				PieceChestIcon pieceIconScript = pieceIcon.GetComponent<PieceChestIcon>();
				pieceIconScript.card.Init(piece, null, true, 0.3f, 0f);
				pieceIconScript.card.Pressed();
			}
		}
	}
}
