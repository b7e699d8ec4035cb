/*
 * Offers resources for a rewarded video. Init shows the credit count from entry 1 of the resources
 * ad data and hides the loading panel. YesPressed shows the panel while the ad plays, and a
 * finished ad records the view, refreshes the top bar and closes the popup.
 */
using UnityEngine;
using UnityEngine.UI;

public class VideoAdsPopup : MonoBehaviour {

	const string VideoAdType = "resources";

	ResourcesVideoAds	data;
	public Text 		lblAmount;
	public GameObject 	loadingPanel;

	public void Init() {
		data = (ResourcesVideoAds) GameDataManager.Instance.videoAdsData[VideoAdType][1];
		lblAmount.text = string.Format("{0}x", data.c);
		loadingPanel.gameObject.SetActive(false);
	}

	public void YesPressed() {
		loadingPanel.gameObject.SetActive(true);
		// Init must run first, because the event label reads this.data.
		SSonicEventData data = new SSonicEventData(true, "rewarded", "prebattle", string.Format("+{0} credits", this.data.c), OnAdFinished, OnError);
		// A video that cannot be shown goes straight to the error alert.
		if (!SSonic.Instance.ShowVideo(VideoAdType, data)) {
			OnError();
		}
	}

	public void NoPressed() {
		Close();
	}

	private void Close() {
		MainMenuController.Instance.CloseVideoAdsPopup();
	}

	private void OnAdFinished() {
		PlayerManager.Instance.player.VideoAdSeen(VideoAdType, null);
		loadingPanel.gameObject.SetActive(false);
		MegaManager.Instance.UpdateTopBar();
		Close();
	}

	private void OnError() {
		PopupManager.Instance.ShowAlertPopup(LocalizationManager.Instance.GetText("tid_error"), LocalizationManager.Instance.GetText("tid_videoads_error_desc"), Close);
	}
}
