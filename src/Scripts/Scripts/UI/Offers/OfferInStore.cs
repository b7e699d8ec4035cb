/*
 * Shows a timed starter-pack offer inside the store for the DOLLARS_SPENT and PLAYER_LEVEL_UP
 * offer types. Init stores the offer JSON and its end time, releases any titan model spawned
 * earlier, and fills the forge cards, credits, speed-up total, pilot photo and a 3D titan from
 * that JSON. Update then counts down every frame and hides the object once the time runs out.
 * BuyPressed hands the offer key to StoreManager, and SetPrice receives the price text.
 * GiveProducts grants the credits, speed-ups, first pilot card, forge packages and titan parts
 * from the same JSON, sends the purchase command and removes the offer from the player's list.
 */
using UnityEngine.UI;
using UnityEngine;
using SimpleJSON;
using System.Collections.Generic;
using System;

public class OfferInStore : MonoBehaviour, IOfferUI
{
	[Header("Common")]
	public Text lblTimer;
	public Text lblPrice;
	public Sprite[] images;
	public Text lblStaticTitle;
	public Text lblPilotName;
	public Text lblTitanName;

	#region starter_pack
	[Header("Starter Pack")]
	public GameObject objStarterPack;
	public Transform titanPlaceStarter;
	public MapForgeReward[] forgeCardsStarter;
	public Text lblCreditsNumber;
	public Text speedUpsNumber;
	public Image imgPilot;
	public SpeedUpUIItemTooltip[] speedups;
	public GameObject tooltip;
	#endregion starter_pack

	/// <summary>
	/// Absolute expiry timestamp, startTs plus the JSON "time" duration; e.g. startTs 1000 with
	/// time 3600 gives 4600.
	/// </summary>
	private int endTs;
	private JSONClass data;
	private OfferTypes offerType;
	private int startTs;
	private object additinalData;
	/// <summary>
	/// Loader key for the spawned titan, "OfferTitan" plus this object's instance id, used both to
	/// spawn the model and to release it in CleanupTitan.
	/// </summary>
	private string IKey;
	private string titanObjUri;
	private GameObject titanObj;

	/// <summary>
	/// Offer key: BuyPressed passes it to the store, and GiveProducts parses it as an int index
	/// into storeGeneralData, so it must be numeric text.
	/// </summary>
	private string key;

	private PopupStore controller;
	
	private TitanCollectionData titanDataStored;

	public JSONClass GetData()
	{
		return data;
	}

	public void Init(OfferTypes offerType, string key, JSONClass data, int startTs, object additinalData, PopupStore aController)
	{
		this.key = key;

		this.data = data;
		// Update compares the current timestamp against this end value to drive the countdown and
		// the expiry.
		endTs = startTs + data["time"].AsInt;
		this.offerType = offerType;
		this.startTs = startTs;
		this.additinalData = additinalData;

		// Releases the model from a previous Init so that reusing this component does not leave an
		// earlier titan under the anchor.
		CleanupTitan();

		tooltip.SetActive(false);
		// Only the two starter-pack types build the layout; any other type still stores data and
		// timing but leaves the visuals untouched.
		switch (offerType)
		{
		case OfferTypes.DOLLARS_SPENT:
		case OfferTypes.PLAYER_LEVEL_UP:

			objStarterPack.SetActive(true);
			lblStaticTitle.text = LocalizationManager.Instance.GetText("tid_static_title_starter_pack");
			// IKey must be set before CreateStarterPackOffer, which passes it to the titan loader.
			IKey = "OfferTitan" + gameObject.GetInstanceID();
			CreateStarterPackOffer(additinalData);
			string id = BundleVersionBindings.BundleIdentifier.ToLower();
			break;
		}
	}

	void Update()
	{
		int ts = Utils.GetTimestamp();
		lblTimer.text = Utils.SecondsToDHMS(endTs - ts);

		// A negative remainder means the offer has expired; the menu bars are refreshed only if
		// the controller exists. Close deactivates the object, so Update stops being called.
		if (endTs - ts < 0)
		{
			if( MainMenuController.Instance != null )
			{
				MainMenuController.Instance.RefreshBars();
			}

			Close();
		}
	}

	void CreateStarterPackOffer(object additinalData)
	{
		lblPrice.gameObject.SetActive(true);
		lblPrice.text = LocalizationManager.Instance.GetText("tid_loading_price");

		int i = 0;
		// Fills the forge card slots in JSON order, each key a numeric package id and each value a
		// count; the JSON may hold at most forgeCardsStarter.Length packages.
		foreach (KeyValuePair<string, JSONNode> cards in data["forge_packages"].AsObject)
		{
			forgeCardsStarter[i].gameObject.SetActive(true);
			forgeCardsStarter[i].Init(int.Parse(cards.Key), cards.Value.AsInt, true);
			i++;
		}

		lblCreditsNumber.text = data["c"].Value;

		// Shows the sum of all speed-up counts, e.g. entries 1:3 and 2:2 display 5.
		int sU = 0;
		foreach (KeyValuePair<string, JSONNode> speedup in data["items"].AsObject["speedups"].AsObject)
		{
			sU = sU + speedup.Value.AsInt;
		}
		speedUpsNumber.text = sU.ToString();

		string n = string.Empty;

		// Only the first pilot card entry is used; its key picks the photo and the pilot name text
		// id. With no entries, n stays empty.
		foreach (KeyValuePair<string, JSONNode> pilots in data["pilot_cards"].AsObject)
		{
			imgPilot.gameObject.SetActive(true);
			imgPilot.sprite = SharedImagesManagerEx.Instance.GetPilotPhoto(pilots.Key);
			n = pilots.Key;
			break;
		}
		// The displayed titan comes from the first element of "pieces", which must exist; its
		// "titan" field indexes titanTypes.
		JSONArray pieces = data["pieces"].AsArray;

		JSONClass titanJson = pieces[0].AsObject;
		TitanCollectionData titanData = GameDataManager.Instance.titanTypes[titanJson["titan"].AsInt];

		titanDataStored = titanData;

		Utils.InstantiateTitan(null, titanData, out titanObj, out titanObjUri, IKey, null, false, false);
		titanObj.transform.SetParent(titanPlaceStarter.transform);
		titanObj.transform.localRotation = Quaternion.Euler(new Vector3(0, 180, 0));
		titanObj.transform.localPosition = Vector3.zero;
		// Healer and support titans are scaled to 55, all other classes to 80.
		titanObj.transform.localScale = Vector3.one * (titanData.titanClass == TitanClass.HEALER || titanData.titanClass == TitanClass.SUPPORT? 55 : 80);

		lblPilotName.text = LocalizationManager.Instance.GetText("tid_pilot_" + n + "_name");
		lblTitanName.text = LocalizationManager.Instance.GetText("tid_collections_name_" + titanData.id.ToString());
	}

	/// <summary>
	/// Replaces the loading text set in CreateStarterPackOffer with the price string supplied by
	/// the caller.
	/// </summary>
	public void SetPrice(string p)
	{
		lblPrice.text = p;
	}

	/// <summary>
	/// For starter-pack types, grants each reward in the JSON and passes the product id and the
	/// uids of the new titan parts to SendOfferPurchaseCommand. The product id is the bundle
	/// identifier, a dot, and the storeGeneralData[key] entry under the lower-cased bundle
	/// identifier.
	/// </summary>
	public void GiveProducts()
	{
		Debug.Log("GiveProducts");
		switch (offerType)
		{
		case OfferTypes.PLAYER_LEVEL_UP:
		case OfferTypes.DOLLARS_SPENT:
				Debug.Log("Giving all things here");
			PlayerManager.Instance.player.AddResources(0, 0, data["c"].AsInt, false, "offer_purchase", "offer", false);
			foreach (KeyValuePair<string, JSONNode> speedup in data["items"].AsObject["speedups"].AsObject)
			{
				PlayerManager.Instance.player.AddSpeedUp(int.Parse(speedup.Key), speedup.Value.AsInt);
			}

			// As in the display, only the first pilot card entry is granted.
			foreach (KeyValuePair<string, JSONNode> pilot in data["pilot_cards"].AsObject)
			{
				PlayerManager.Instance.player.AddCards(pilot.Key, pilot.Value.AsInt, true);
				break;
			}

			foreach (KeyValuePair<string, JSONNode> cards in data["forge_packages"].AsObject)
			{
				PlayerManager.Instance.player.forge.AddFree(int.Parse(cards.Key), cards.Value.AsInt);
			}

			List<int> titanArr = new List<int>();
			foreach (JSONNode node in data["pieces"].AsArray)
			{
				PlayerTitanPart piece = PlayerTitanPart.CreateFromTitanJSON(node.AsObject, false);
				bool lootboxPart = false;
				PlayerManager.Instance.player.AddTitanPart(piece, ref lootboxPart);
				// Each piece's uid must parse as an int; the list goes with the purchase command.
				titanArr.Add(int.Parse(piece.uid));
			}
			string id = BundleVersionBindings.BundleIdentifier.ToLower();
			string productFullID = BundleVersionBindings.BundleIdentifier + "." + GameDataManager.Instance.storeGeneralData[int.Parse(key)][id].Value;
			CommandManager.Instance.SendOfferPurchaseCommand(productFullID, titanArr);
			break;
		}
		// Player offers are keyed by "level" for level-up offers and by "type" for spending
		// offers.
		switch (offerType)
		{
		case OfferTypes.PLAYER_LEVEL_UP:
			PlayerManager.Instance.player.offers[OfferTypes.PLAYER_LEVEL_UP].Remove(data["level"].Value);
			break;
		case OfferTypes.DOLLARS_SPENT:
			PlayerManager.Instance.player.offers[OfferTypes.DOLLARS_SPENT].Remove(data["type"].Value);
			break;
		}
		
		// Refreshes the counters after the grants, hides the offer, stops the activity indicator
		// and shows the completion alert.
		MainMenuController.Instance.RefreshBars();
		MegaManager.Instance.topBar.UpdateTopBar();
		PopupManager.Instance.UpdateStoreTopBar();
		Close();
		Handheld.StopActivityIndicator();
		PopupManager.Instance.ShowAlertPopup(LocalizationManager.Instance.GetText("tid_offer_purchase_complete"), LocalizationManager.Instance.GetText("tid_offer_purchase_complete_desc"), null);
	}

	/// <summary>
	/// Destroys the model through CachingLoader only when one exists and the loader singleton is
	/// available. The uri is cleared in every case, while IKey is kept.
	/// </summary>
	public void CleanupTitan()
	{
		if (titanObj != null && GenericSingleton<CachingLoader>.Instance != null)
		{
			GenericSingleton<CachingLoader>.Instance.Destroy(titanObjUri, IKey, null, false, false, !string.IsNullOrEmpty(IKey));
			titanObj = null;
			titanObjUri = string.Empty;
		}
		titanObjUri = string.Empty;
	}
	#region ShowAnims
	
	/// <summary>
	/// Shows the tooltip with one item per speed-up entry in JSON order and hides the remaining
	/// slots. The entries must not outnumber the speedups array.
	/// </summary>
	public void InfoButtonDown()
	{
		tooltip.SetActive(true);
		int i = 0;
		foreach (KeyValuePair<string, JSONNode> speedup in data["items"].AsObject["speedups"].AsObject)
		{
			speedups[i].gameObject.SetActive(true);
			speedups[i].Init(int.Parse(speedup.Key), speedup.Value.AsInt);
			i++;
		}

		for(; i < speedups.Length; i++)
		{
			speedups[i].gameObject.SetActive(false);
		}
	}
	
	public void InfoButtonUp()
	{
		tooltip.SetActive(false);
	}

	/// <summary>
	/// Only deactivates the object; the titan model stays until CleanupTitan runs.
	/// </summary>
	public void Close()
	{
		gameObject.SetActive(false);
	}
	#endregion

	public void ShowBackPopup()
	{

	}

	/// <summary>
	/// Starter-pack types only: the offer key goes to StoreManager with no completion callback.
	/// </summary>
	public void BuyPressed()
	{
		switch (offerType)
		{
		case OfferTypes.DOLLARS_SPENT:
		case OfferTypes.PLAYER_LEVEL_UP:
			StoreManager.Instance.BuyProductID(key, true, null, null);
			break;
		}
	}
}
