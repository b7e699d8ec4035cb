/*
 * Offers a damage boost for a rewarded video and moves through three visual states: normal after
 * Init, validating after YesPressed, and validated after the ad finishes. Init must run first,
 * because it loads the booster data and sets firstTime, which later steps reuse. A finished ad
 * updates a count per end timestamp in the player's booster ad data and reports end and total to
 * the player. Declining, or closing through the close handler, records the ad as not seen.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

public class VideoAdsBoosterPopup : BasePopUp {

	const string kVideoAdType = "boosters";
	const int kBoosterId = 1;

	BoosterVideoAds	data;
	public Text 		lblAmount;
	public Text 		lblTime;
	public Text 		lblDesc;
	public GameObject normalElements;
	public GameObject validatingElements;
	public GameObject validatedElements;
	public GameObject shownElements;
	public GameObject rootTimer;

	public GameObject commonElements;
	public Transform  normalTransform;
	public Transform  validatedTransform;

	public bool firstTime;

	protected override void OnDestroyInternal() {
		data						= null;
		lblAmount					= null;
		lblTime						= null;
		normalElements							= null;
		validatingElements			= null;
		validatedElements			= null;
		shownElements 				= null;
	}

	public void Init(Action onDestroy) {

		SetOnDestroy(onDestroy);
		data = (BoosterVideoAds) GameDataManager.Instance.videoAdsData[kVideoAdType][1];
		lblTime.text = Utils.SecondsToDHMS(GameDataManager.Instance.videoAdsConsts["booster_time"].AsInt);

		DamageBoost dmg = PlayerManager.Instance.player.damageBoost;
		// A boost counts as new when none exists, none have been taken, or it has ended; only then
		// is the timer shown and a fresh end time set.
		firstTime		= dmg == null || dmg.numBoosts == 0 || dmg.end < Utils.GetTimestamp();
		float val 	= 0;
		int num 	= 1;
		if( firstTime ) {

			val = Mathf.RoundToInt(data.dmg * 100 * num);
			lblDesc.text = LocalizationManager.Instance.GetText(
				"titan_popup_video_ads_booster_desc_first", val, GameDataManager.Instance.videoAdsConsts["booster_time"].AsInt / 60);

		} else {
			
			// Each extra ad stacks one more damage step. Example: dmg 0.1 with 2 boosts taken
			// gives num 3, val 30 and the label +30%.
			num 		= dmg.numBoosts + 1;
			val = Mathf.RoundToInt(data.dmg * 100 * num);
			lblDesc.text = LocalizationManager.Instance.GetText(
				"titan_popup_video_ads_booster_desc_others", val, GameDataManager.Instance.videoAdsConsts["booster_time"].AsInt / 60);

		}

		lblAmount.text = string.Format("+{0}%", val);
		normalElements.SetActive(true);
		validatingElements.SetActive(false);
		validatedElements.SetActive(false);
		shownElements.SetActive(false);
		rootTimer.gameObject.SetActive(firstTime);

		commonElements.transform.position = normalTransform.position;

	}

	public void YesPressed() {

		normalElements.SetActive(false);
		validatingElements.SetActive(true);
		shownElements.SetActive(true);
		validatedElements.SetActive(false);
		rootTimer.gameObject.SetActive(firstTime);

		commonElements.transform.position = validatedTransform.position;

		SSonicEventData data = new SSonicEventData(true, "rewarded", "prebattle", "booster", OnAdFinished, OnError);
		// When the ad cannot be shown at all, the error path runs at once.
		if (!SSonic.Instance.ShowVideo(kVideoAdType, data)) {
			OnError();
		}
	}
	
	public void NoPressed() {

		PlayerManager.Instance.player.VideoAdNotSeet(kVideoAdType);
		Close();
	
	}

	public void OKPressed() {
		Close();
	}

	public override bool ClosePressedHandler () {
		NoPressed();
		return true;
	}

	private void OnAdFinished() {

		// A new boost ends booster_time seconds from now; an active boost keeps its current end,
		// so stacking does not extend it.
		int now 		= Utils.GetTimestamp() + GameDataManager.Instance.videoAdsConsts["booster_time"].AsInt;
		string ts 		= firstTime ? now.ToString() : PlayerManager.Instance.player.damageBoost.end.ToString();
		string idStr	= kBoosterId.ToString();

		// Build json
		JSONClass d = PlayerManager.Instance.player.videoAdsRewards.Dictionary[kVideoAdType].AdditionalData;
		JSONClass id;
		// The additional data maps the booster id to an object of end timestamp to count. A
		// timestamp that is not yet present replaces the whole object, dropping older timestamps.
		// Example: a first ad ending at 4600 stores 1 under 4600, and a second ad with the same
		// end raises that count to 2.
		if (!d.ContainsKey(idStr)) {
			id = new JSONClass();
			id.Add(ts, "1");
			d.Add(idStr, id);
		} else {
			id = d[idStr].AsObject;
			if (!id.ContainsKey(ts)) {
				id = new JSONClass();
				id.Add(ts, "1");
				d[idStr] = id;
			} else {
				id[ts].AsInt += 1;
			}
		}

		// Reports the end timestamp, and that timestamp's count as the total.
		id = new JSONClass();
		id.Add("end", ts);
		id.Add("total", d[idStr].AsObject[ts].Value);
		PlayerManager.Instance.player.VideoAdSeen(kVideoAdType, id);
		
		normalElements.SetActive(false);
		validatingElements.SetActive(false);
		shownElements.SetActive(true);
		validatedElements.SetActive(true);
		rootTimer.gameObject.SetActive(firstTime);

		commonElements.transform.position = validatedTransform.position;
		MegaManager.Instance.UpdateTopBar();
	}

	private void OnError() {
		// The popup closes through the alert's callback rather than right away.
		PopupManager.Instance.ShowAlertPopup(LocalizationManager.Instance.GetText("tid_error"), LocalizationManager.Instance.GetText("tid_videoads_error_desc"), Close);
	}

	protected override void OnCloseInternal() {}
}
