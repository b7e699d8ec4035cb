/*
 * A click only plays the normal click sound; nothing else happens here.
 */
using UnityEngine;

public class UIShowHideDamageNumberButtonControl : MonoBehaviour {

    public void OnClick() {
        SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
    }
}
