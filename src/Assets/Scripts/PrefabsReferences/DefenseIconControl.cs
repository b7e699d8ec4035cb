/*
 * A static field holds the one current icon, and choosing another icon cancels the previous one
 * first. The active editor is DefenseEditorManager when it exists, otherwise
 * AllianceDefenseEditorManager.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// An icon of the defense editors' bottom bar: tapping it starts placing its turret (the titan icon, with no defenseName, the chosen titan).
public class DefenseIconControl : MonoBehaviour {
	public static DefenseIconControl CURRENT_DEFENSE_ICON;
	public string defenseName;
	public Text lblNumber;
	public GameObject selectedObj;

	public void OnClick() {
		if (CURRENT_DEFENSE_ICON != null && CURRENT_DEFENSE_ICON != this) CURRENT_DEFENSE_ICON.CancelAction();
		CURRENT_DEFENSE_ICON = this;
		selectedObj.SetActive(true);
		// The titan icon stops here after highlighting, with no deploy started.
		if (string.IsNullOrEmpty(defenseName)) return;
		if (DefenseEditorManager.instance != null) DefenseEditorManager.instance.initDeployOfThisDefense(defenseName);
		else AllianceDefenseEditorManager.instance.initDeployOfThisDefense(defenseName);
	}

	public void CancelAction() {
		selectedObj.SetActive(false);
		// Cancelling hides the highlight and the deploy-titan text, then clears the deploying flag
		// and the titan of whichever editor is present.
		DefensesBottomPanel.instance.deployTitanTextObj.SetActive(false);
		if (DefenseEditorManager.instance != null) {
			DefenseEditorManager.instance.deployingDefense = false;
			DefenseEditorManager.instance.deplyingTitan = default(KeyValuePair<string, Titan>);
		} else {
			AllianceDefenseEditorManager.instance.deployingDefense = false;
			AllianceDefenseEditorManager.instance.deplyingTitan = default(KeyValuePair<string, Titan>);
		}
	}
}
