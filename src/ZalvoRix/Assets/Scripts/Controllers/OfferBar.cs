/*
 * Shows a timed offer banner: Init stores the offer, works out its end time from the offer type
 * and sets the illustration, title and a three-light blink loop; Update counts down every frame
 * and hides the bar once time is past, and a press opens the offer popup with the stored values.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

public class OfferBar : MonoBehaviour
{

	public Image imgIllustration;

	public Text lblTimer;

	public Text lblTitle;

	public Sprite[] images;

	public GameObject light1;

	public GameObject light2;

	public GameObject light3;

	private int endTs;
	private OfferTypes offerType;
	private int startTs;
	private JSONClass data;
	private object additinalData;
	private string key;

	/// <summary>
	/// LAST_PART, TITAN_COMPLETED and TITAN_CLAIM take their duration in seconds from offersConst,
	/// DOLLARS_SPENT and PLAYER_LEVEL_UP from data["time"]; any other type gets 0 and closes as
	/// soon as the clock passes startTs.
	/// </summary>
	public void Init(OfferTypes offerType, string key, JSONClass data, int startTs, object additinalData)
	{
		this.offerType = offerType;
		this.startTs = startTs;
		this.data = data;
		this.additinalData = additinalData;
		this.key = key;
		

		int duration = 0;
		switch (offerType)
		{
			case OfferTypes.LAST_PART:
				duration = GameDataManager.Instance.offersConst["time_titan_last_part"].AsInt;
				break;
			case OfferTypes.TITAN_COMPLETED:
				duration = GameDataManager.Instance.offersConst["time_titan_completed"].AsInt;
				break;
			case OfferTypes.TITAN_CLAIM:
				duration = GameDataManager.Instance.offersConst["time_titan_claim"].AsInt;
				break;
			case OfferTypes.DOLLARS_SPENT:
				duration = data["time"].AsInt;
				break;
			case OfferTypes.PLAYER_LEVEL_UP:
				duration = data["time"].AsInt;
				break;
			default:
				break;
		}

		endTs = startTs + duration;
		
		// illustration is 1-based: a value of 1 selects images[0].
		imgIllustration.sprite = images[data["illustration"].AsInt - 1];

		switch (offerType)
		{
			case OfferTypes.TITAN_COMPLETED:
				lblTitle.text = LocalizationManager.Instance.GetText("tid_static_title_titan_complete");
				break;
			case OfferTypes.TITAN_CLAIM:
				lblTitle.text = LocalizationManager.Instance.GetText("tid_static_title_titan_claim");
				break;
			case OfferTypes.LAST_PART:
				lblTitle.text = LocalizationManager.Instance.GetText("tid_static_title_last_part");
				break;
			case OfferTypes.PLAYER_LEVEL_UP:
			case OfferTypes.DOLLARS_SPENT:
				lblTitle.text = LocalizationManager.Instance.GetText("tid_static_title_starter_pack");
				break;
			default:
				break;
		}

		light1.SetActive(false);
		light2.SetActive(false);
		light3.SetActive(true);
		// Stopping by name first keeps a repeated Init from running two blink loops.
		StopCoroutine("Animation");
		StartCoroutine("Animation");
	}

	/// <summary>
	/// Every 0.9 s switches on one light in turn, 1, 2, 3, then back to 1.
	/// </summary>
	private IEnumerator Animation()
	{
		int step = 1;
		while (true)
		{
			yield return new WaitForSeconds(.9f);

			switch (step)
			{
				case 1:
					light1.SetActive(true);
					light2.SetActive(false);
					light3.SetActive(false);
					step ++;
					break;
				case 2:
					light1.SetActive(false);
					light2.SetActive(true);
					light3.SetActive(false);
					step ++;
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

	private void Update()
	{
		var t = Utils.GetTimestamp();
		lblTimer.text = Utils.SecondsToDHMS(endTs - t);
		// Closes only when the remaining time is negative, so a remaining 0 is still shown.
		if (endTs - t < 0)
		{
			Close();
		}
	}

	/// <summary>
	/// Deactivating the object also stops the blink coroutine.
	/// </summary>
	private void Close()
	{
		MainMenuController.Instance.RefreshBars();
		gameObject.SetActive(false);
	}

	public void Pressed()
	{
		SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
		PopupManager.Instance.ShowPopupOffer(offerType, key, data, startTs, additinalData);
	}
}
