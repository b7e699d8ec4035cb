/*
 * Close button: plays the back click and hides this popup.
 */
using UnityEngine;

public class RadarUpgradeRequiredPopupControl : MonoBehaviour
{
	public void ClosePressed()
	{
		SoundManager.instance.PlayClick(ButtonClicks.BACK);
		base.gameObject.SetActive(false);
	}
}
