/*
 * Provides a horizontal scroll strip for choosing one of seven alliance languages, numbered 1 to 7
 * outside this class and 0 to 6 inside it. After a drag ends, the next Update snaps the strip to
 * the entry nearest the scroll position, and SetPressed reports that entry to the
 * AllianceCreatePanel.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class AllianceLanguageChooser : MonoBehaviour {
	public ScrollRect scroll;
	public Text lblLanguage;

	private AllianceCreatePanel controller;
	private int currentLang = 1;
	private bool canSnap = true;

	private void OnDestroy() {
		scroll = null;
		lblLanguage = null;
		controller = null;
	}

	public void Init(int language, AllianceCreatePanel aController) {
		controller = aController;
		// Maps language 1..7 onto 0..1 minus a small offset. Language 4 gives 3/6 - 0.02 = 0.48,
		// which OnScrollChanged turns back into 0.48 * 6 = 2.88, rounded to 3 and shown as
		// language 4.
		scroll.horizontalNormalizedPosition = (((float)language - 1f) / 6f) - 0.02f;
		lblLanguage.text = ((AllianceLanguages)language).ToString().ToUpper();
	}

	public void SetPressed() {
		controller.SetLanguagePressed(currentLang + 1);
	}

	public void OnScrollChanged(Vector2 pos) {
		currentLang = Mathf.RoundToInt(scroll.horizontalNormalizedPosition * 6f);
		if (currentLang < 0) {
			currentLang = 0;
		} else if (currentLang > 6) {
			currentLang = 6;
		}
		lblLanguage.text = ((AllianceLanguages)currentLang + 1).ToString().ToUpper();
	}

	private void Update() {
		if (!canSnap) {
			return;
		}
		canSnap = false;
		// Snaps only once per drag: canSnap is cleared here and set again only by OnEndDrag.
		scroll.horizontalNormalizedPosition = ((float)currentLang / 6f) - 0.02f;
	}

	public void OnBeingDrag() {
		canSnap = false;
	}

	public void OnEndDrag() {
		canSnap = true;
	}
}
