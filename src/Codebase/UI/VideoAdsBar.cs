/*
 * Shows the resources video ad bar with a looping three-light animation and opens the video ad
 * popup when pressed. Start sets the amount label from entry 1 of the resources ad data.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class VideoAdsBar : MonoBehaviour {

	public GameObject			light1;
	public GameObject			light2;
	public GameObject			light3;
	public Text 				lblAmount;

	/// <summary>
	/// MonoBehaviour methods
	/// </summary>
	private void Start() {
		Init();
		ResourcesVideoAds rvad = (ResourcesVideoAds) GameDataManager.Instance.videoAdsData["resources"][1];
		lblAmount.text = string.Format("+{0}", rvad.c);
    }

	public void Init() {
		light1.SetActive(false);
		light2.SetActive(false);
		light3.SetActive(true);
		// Stopping by name first keeps repeated Init calls from running two animations at once.
		StopCoroutine("Animation");
		StartCoroutine("Animation");
	}

	/// <summary>
	/// Starts with light 3 lit from Init, then every 0.9 seconds lights 1, 2 and 3 in turn, one at
	/// a time, until stopped.
	/// </summary>
	private IEnumerator Animation() {
		int step = 1;
		while (true) {
			yield return new WaitForSeconds(0.9f);
			switch (step) {
			case 1:
				light1.SetActive(true);
				light2.SetActive(false);
				light3.SetActive(false);
				step++;
				break;
			case 2:
				light1.SetActive(false);
				light2.SetActive(true);
				light3.SetActive(false);
				step++;
				break;
			case 3:
				light1.SetActive(false);
				light2.SetActive(false);
				light3.SetActive(true);
				step = 1;
				break;
			}
		}
	}

	private void Close() {
		MainMenuController.Instance.RefreshBars();
		gameObject.SetActive(false);
	}

	public void Pressed() {
		SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
		MainMenuController.Instance.ShowVideoAdsPopup();
	}
}
