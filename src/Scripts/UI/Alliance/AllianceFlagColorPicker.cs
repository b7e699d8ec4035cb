/*
 * Builds a row of colour toggles, one per entry in SharedImagesManagerEx.Instance.flagColors, and
 * lets the user pick a colour for the flag part chosen by id: 0 is the front symbol, 1 the back
 * pattern and 2 the flag background. Init creates the toggles on its first call only and then
 * preselects the current colour. OnValueChangeColorToggle is wired to the toggles; it writes the
 * chosen palette index into the FlagAlliance and tints both the preview FlagConstructor and the
 * button that opened the picker. Init must run before any toggle callback, because flag, btnImg
 * and the toggle list are set there.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class AllianceFlagColorPicker : MonoBehaviour {
	public FlagConstructor flagToShow;
	public GameObject colorPrefab;

	private List<ColorToggle> togglesColor;
	private FlagAlliance flag;
	private Image btnImg;
	private int id;

	private void OnDestroy() {
		flagToShow = null;
		colorPrefab = null;
		flag = null;
		if (togglesColor != null) {
			for (int i = 0, maxi = togglesColor.Count; i < maxi; i++) {
				ColorToggle toggle = togglesColor[i];
				CleanUpUtils.CleanUp(ref toggle.img);
				toggle.tgl = null;
				togglesColor[i] = null;
			}
			togglesColor.Clear();
			togglesColor = null;
		}
		CleanUpUtils.CleanUp(ref btnImg);
	}

	public void Init(FlagAlliance fa, Image buttonColor, int aId) {
		id = aId;
		btnImg = buttonColor;
		flag = fa;
		if (togglesColor == null) {
			togglesColor = new List<ColorToggle>();
			int j = 0;
			for (int i = 0, maxi = SharedImagesManagerEx.Instance.flagColors.Length; i < maxi; i++) {
				// The first toggle is the prefab object itself. Every later one is a copy placed
				// under the same parent, starting from the prefab's local scale, rotation and
				// position.
				GameObject go = colorPrefab;
				if (j > 0) {
					go = ObjectsInstantiator.LoadObject(colorPrefab);
					go.transform.SetParent(colorPrefab.transform.parent);
					go.transform.localScale = colorPrefab.transform.localScale;
					go.transform.localRotation = colorPrefab.transform.localRotation;
					go.transform.localPosition = colorPrefab.transform.localPosition;
				}
				ColorToggle color = new ColorToggle();
				Image img = go.GetComponent<Image>();
				Toggle tgl = go.GetComponent<Toggle>();
				img.color = SharedImagesManagerEx.Instance.flagColors[i];
				color.img = img;
				color.tgl = tgl;
				// j counts in step with i, so each toggle's id is its index in flagColors.
				color.id = j;
				togglesColor.Add(color);
				j++;
			}
		}
		// For the background (id 2), the selection comes from the stored palette index. For the
		// symbols it comes from the button's current tint, which must exactly equal a palette
		// colour for any toggle to turn on.
		SetCurrentColor((id == 2) ? SharedImagesManagerEx.Instance.flagColors[flag.color] : buttonColor.color);
	}

	private void SetCurrentColor(Color color) {
		for (int i = 0, maxi = togglesColor.Count; i < maxi; i++) {
			ColorToggle toggle = togglesColor[i];
			if (color == toggle.img.color) {
				toggle.tgl.isOn = true;
				break;
			}
		}
	}

	private int GetCurrentColor(Image img) {
		for (int i = 0, maxi = togglesColor.Count; i < maxi; i++) {
			ColorToggle toggle = togglesColor[i];
			if (img == toggle.img) {
				return toggle.id;
			}
		}
		// An Image that belongs to no toggle maps to palette index 0.
		return 0;
	}

	public void OnValueChangeColorToggle(Image img) {
		SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
		switch(id) {
			case 0:
				flag.frontSymbolColor = GetCurrentColor(img);
				flagToShow.frontSymbol.color = img.color;
				break;
			case 1:
				flag.backPaternColor = GetCurrentColor(img);
				flagToShow.backSymbol.color = img.color;
				break;
			case 2:
				flag.color = GetCurrentColor(img);
				flagToShow.color.color = img.color;
				break;
		}
		btnImg.color = img.color;
	}
}
