/*
 * Fills a fixed set of AlliancePiecesSlot objects with the titan parts that are not attached to a
 * titan, starting at startIndex into that filtered list. Slot presses are passed on to the
 * PopupResourcesModule, whose answer decides whether the slot empties itself.
 */
using System.Collections.Generic;
using UnityEngine;

public class AlliancePiecesPage : MonoBehaviour {
	public AlliancePiecesSlot[] slots;

	private PopupResourcesModule controller;
	private List<KeyValuePair<string, PlayerTitanPart>> piecesInList;

	private void OnDestroy() {
		controller = null;
		CleanUpUtils.CleanUpSimple(ref piecesInList);
		CleanUpUtils.CleanUp(ref slots);
	}

	public void Init(ObmelorDictionary<string, PlayerTitanPart> pieces, PopupResourcesModule aController, int buildingLevel, int startIndex = 0) {
		controller = aController;
		piecesInList = new List<KeyValuePair<string, PlayerTitanPart>>();
		foreach (KeyValuePair<string, PlayerTitanPart> kvp in pieces) {
			if (kvp.Value.titan == null) {
				piecesInList.Add(kvp);
			}
			
		}
		// With 5 free parts, startIndex 4 and 3 slots, the first slot gets part 4. The other two
		// get a pair with a null value, which the slot shows as disabled.
		int k = startIndex;
		for (int i = 0, maxi = slots.Length; i < maxi; i++) {
			AlliancePiecesSlot slot = slots[i];
			if (piecesInList.Count > k) {
				slot.Init(piecesInList[k], this, buildingLevel, true);
			} else {
				// set is false here, so an emptied slot keeps the building level it had before.
				slot.Init(new KeyValuePair<string, PlayerTitanPart>("0", null), this, 1, false);
			}
			k++;
		}
	}

	public bool PiecePressed(KeyValuePair<string, PlayerTitanPart> aPtp, AlliancePiecesSlot slot) {
		return controller.RightPagePiecePressed(aPtp, slot);
	}
}
