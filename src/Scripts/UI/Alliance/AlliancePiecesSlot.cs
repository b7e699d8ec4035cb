/*
 * Shows one titan part on the send-resources page and decides whether it may be sent. A part whose
 * titan category or rarity exceeds the alliance's sendResources limits is greyed out, and its
 * button is disabled. A press asks the owning AlliancePiecesPage, and the slot empties itself only
 * when that call returns true.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AlliancePiecesSlot : MonoBehaviour {
	public FullCardPiece card;
	public Button btn;
	public Text lblCannotSend;
	private KeyValuePair<string, PlayerTitanPart> ptp;
	private AlliancePiecesPage page;
	private int buildingLevel = 1;

	private void OnDestroy() {
		card = null;
		lblCannotSend = null;
		page = null;
		CleanUpUtils.CleanUp(ref btn);
	}

	public void Init(KeyValuePair<string, PlayerTitanPart> aPtp, AlliancePiecesPage aPage, int aBuildingLevel = 1, bool set = false) {
		ptp = aPtp;
		// A null page or a false set keeps the earlier page and building level, which is what
		// AlliancePiecesPage relies on when it reuses slots for empty entries.
		if (aPage != null) {
			page = aPage;
		}
		if (set) {
			buildingLevel = aBuildingLevel;
		}
		if (ptp.Value == null) {
			btn.interactable = false;
			card.gameObject.SetActive(false);
		} else {
			card.gameObject.SetActive(true);
			card.Init(ptp.Value, null, false, false, 0.3f);
			// The card's own button is turned off so presses reach only this slot's btn.
			card.button.enabled = false;
			AllianceSendResources res = GameDataManager.Instance.allianceData.sendResources;
			int maxQuality = (int)res.maxQuality;
			int quality = (int)aPtp.Value.titanPart.titanCategory;
			int maxRarity = (int)res.maxRarity;
			int rarity = (int)aPtp.Value.rarity;
			Image[] all = card.gameObject.GetComponentsInChildren<Image>();
			// Either limit alone is enough to block: with maxRarity 2, a rarity 3 part is disabled
			// even if its category is within maxQuality.
			if (quality > maxQuality || rarity > maxRarity) {
				for (int i = 0, maxi = all.Length; i < maxi; i++) {
					Image img = all[i];
					img.material = SharedImagesManagerEx.Instance.disabledUI;
					Color c = img.color;
					img.color = c;
				}
				lblCannotSend.gameObject.SetActive(true);
				btn.interactable = false;
			} else {
				for (int i = 0, maxi = all.Length; i < maxi; i++) {
					Image img = all[i];
					// Clearing the material undoes a disabled look left by an earlier Init of the
					// same slot.
					img.material = null;
					Color c = img.color;
					img.color = c;
				}
				lblCannotSend.gameObject.SetActive(false);
				btn.interactable = true;
			}
		}
	}

	public void Pressed() {
		if (!page.PiecePressed(ptp, this)) {
			return;
		}
		// Once the page accepts the part, the slot disables and hides itself so the same part
		// cannot be pressed again.
		btn.interactable = false;
		card.gameObject.SetActive(false);
	}
}
