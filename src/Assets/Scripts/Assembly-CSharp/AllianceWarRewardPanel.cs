/*
 * Fills the war reward panel. Each resource row is shown only for a non-zero amount, and the piece
 * and pilot rows show only the first entry of their lists, hiding the row when the list is empty.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

public class AllianceWarRewardPanel : MonoBehaviour {
	
	public GameObject pieceRoot;
	public CardPiece piece;
	public GameObject creditsRoot;
	public Text lblCredits;
	public GameObject blackCoinsRoot;
	public Text lblBlackCoins;
	public GameObject titaniumRoot;
	public Text lblTitanium;
	public GameObject uraniumRoot;
	public Text lblUranium;
	public GameObject pilotsRoot;
	public Image pilotImage;
	public Text lblPilotAmount;
	
	public void Init(List<JSONClass> pieces, List<KeyValuePair<string, int>> pilotCards, int c, int t, int u){
		
		JSONClass jsonPiece = new JSONClass();
		
		//coins
		creditsRoot.gameObject.SetActive(c != 0);
		lblCredits.text = c.ToString();
		
		// The black coins row is always hidden, whatever the input.
		blackCoinsRoot.gameObject.SetActive(false);
		
		titaniumRoot.gameObject.SetActive(t != 0);
		lblTitanium.text = t.ToString();
		
		uraniumRoot.gameObject.SetActive(u != 0);
		lblUranium.text = u.ToString();
		
		
		//robot pieces
		if (pieces.Count > 0) {
            

            pieceRoot.gameObject.SetActive(true);


            // Only pieces[0] is turned into a display part; any further pieces are not shown.
            PlayerTitanPart tp = PlayerTitanPart.CreateUselessTitanPart(pieces[0]);
			piece.Init(tp, null, false, 0.3f, 0.0f);


		}
		else{
			    pieceRoot.gameObject.SetActive(false);
		}
		
		//pilot cards
        if (pilotCards.Count > 0)
        {
            

            pilotsRoot.gameObject.SetActive(true);

            pilotImage.sprite = SharedImagesManagerEx.Instance.GetPilotPhoto(pilotCards[0].Key);
			lblPilotAmount.text = pilotCards[0].Value.ToString();


		}
		else{
			pilotsRoot.gameObject.SetActive(false);
		}
		
	}
}
