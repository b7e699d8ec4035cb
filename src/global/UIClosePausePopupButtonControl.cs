/*
 * Closes the pause popup on click: marks the next grid tap as ignored, plays the back sound, hides
 * the popup and calls startStopPause(false).
 */
using UnityEngine;

public class UIClosePausePopupButtonControl : MonoBehaviour {

    public void OnClick() {
        GlobalVariables.IGNORE_NEXT_TAP_ON_GRID = true;
        SoundManager.instance.PlayClick(ButtonClicks.BACK);
        UIManager.instance.hideShowPausePopup(false);
        UIBattlePauseButtonControl.instance.startStopPause(false);
    }
}
