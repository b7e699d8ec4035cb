/*
 * Shows a single reward entry: a titan piece, either as a small icon or a full card, or an
 * artifact with its count, each popped in with an iTween punch scale. Hide shrinks the "Content"
 * child to zero.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIReward : MonoBehaviour {

	public CardPiece cardPiece = null;
	public Image pieceIcon;
	public Image pieceRarityFrame;
	public Image artifactIcon;
	public Text artifactsNumber;

	public bool isSmallPiece = false;
	public GameObject smallPieceRoot;

	#region CleanUp
	private void OnDestroy() {

		cardPiece = null;
		artifactsNumber = null;
		smallPieceRoot = null;
		CleanUpUtils.CleanUp (ref pieceIcon);
		CleanUpUtils.CleanUp (ref pieceRarityFrame);
		CleanUpUtils.CleanUp (ref artifactIcon);
	}
	#endregion

	public void InitPiece(PlayerTitanPart ptp){
		if (isSmallPiece) {
		// Arms load with TitanArm.Met and other parts with TitanArm.Pu. The icon is tinted black
		// while it has no sprite, until FinishedDowloadingAssetBundle assigns one.
		ThumbsLoaderHelper.GetPieceAssets(ptp.titanPart.partType == TitanPartType.ARM? TitanArm.Met : TitanArm.Pu ,ptp ,FinishedDowloadingAssetBundle,pieceIcon.transform);
			if (pieceIcon.sprite == null) {
				pieceIcon.color = Color.black;
			}
			pieceRarityFrame.color = TitanPart.GetColorForThisPiece (ptp);
			iTween.PunchScale (smallPieceRoot, smallPieceRoot.transform.localScale * 1.6f, 0.9f);
		} else {
			cardPiece.gameObject.SetActive (true);
			cardPiece.Init(ptp, null,true);
			cardPiece.Pressed ();
			iTween.PunchScale (cardPiece.gameObject, cardPiece.transform.localScale * 1.6f, 0.9f);
		}
	}

	public void FinishedDowloadingAssetBundle(Object[] arr){
		if (pieceIcon == null)
			return;
		
		// The sprite is read from index 2 of the loaded array. The method returns early if the
		// icon was already destroyed, and hides the icon when that entry is null.
		Sprite sprite = (Sprite)arr [2];
		Transform abSign = pieceIcon.transform.Find ("abSign");
		if (abSign != null) {
			Destroy (abSign.gameObject); //destroy the sign once the sprite is found locally
		}
		pieceIcon.sprite = sprite;
		pieceIcon.color = Color.white;
		pieceIcon.gameObject.SetActive(sprite != null);

	}

	public void InitArtifact(Sprite icon,int number){
		artifactIcon.gameObject.SetActive (true);
		artifactIcon.sprite = icon;
		artifactsNumber.text = number.ToString ();
		iTween.PunchScale (transform.Find ("Content").gameObject, transform.Find ("Content").localScale * 1.6f, 0.9f);
	}

	public void Hide(){
		iTween.ScaleTo (this.transform.Find ("Content").gameObject, Vector3.zero, 0.3f);
	}
}
