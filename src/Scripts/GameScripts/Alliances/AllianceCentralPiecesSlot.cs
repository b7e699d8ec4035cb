/*
 * Holds a titan piece moved to the central area. Pressing it returns the piece to its linked
 * AlliancePiecesSlot and removes it from the central page.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AllianceCentralPiecesSlot : MonoBehaviour {
	public CardPiece card;
	public Button btn;
	
	private KeyValuePair<string, PlayerTitanPart> ptp;
	private AllianceResourcesCentral page;
	private AlliancePiecesSlot linkedSlot;
	
	public void Init(KeyValuePair<string, PlayerTitanPart> aPtp, AllianceResourcesCentral aPage, AlliancePiecesSlot aLinkedSlot) {
		ptp = aPtp;
		page = aPage;
		linkedSlot = aLinkedSlot;
		
		// A default KeyValuePair has a null Value, which marks an empty slot.
		if(ptp.Value == null) {
			btn.interactable = false;
			card.gameObject.SetActive(false);
		} else {
			btn.interactable = true;
			card.gameObject.SetActive(true);
			card.Init(ptp.Value, null, false, 0.3f, 0f);
		}
	}
	
	public void Pressed() {
		// Passes set false, so the linked slot keeps its building level and page.
		linkedSlot.Init(ptp, null, 1, false);
		page.RemovePiece(ptp);
		
		btn.interactable = false;
		card.gameObject.SetActive(false);
	}
}
