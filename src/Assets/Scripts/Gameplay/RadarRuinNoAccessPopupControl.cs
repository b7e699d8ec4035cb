/*
 * Close handler for the ruin access popup, with two modes picked by popupRepairTitans.
 */
using UnityEngine;

public class RadarRuinNoAccessPopupControl : MonoBehaviour
{
	public bool popupRepairTitans;

	public GameObject homeButton;

	public void ClosePressed()
	{
		SoundManager.instance.PlayClick(ButtonClicks.BACK);
		// In titans mode it messages homeButton with TurnOnTitans and hides the parent instead of
		// this object.
		if (popupRepairTitans)
		{
			homeButton.SendMessage("TurnOnTitans");
			base.transform.parent.gameObject.SetActive(false);
		}
		else
		{
			base.gameObject.SetActive(false);
		}
	}
}
