/*
 * Runs a stand-alone timed offer popup for five offer types. Titan completed, titan claim and last
 * part are paid with in-game credits inside BuyPressed, while the two starter-pack types are
 * bought as a store product. Init picks the duration, stores the offer JSON, releases any earlier
 * titan model, shows the layout section for the type, fills it, and sets the illustration. For
 * store packs it waits for StoreManager to initialize before showing the localized price.
 * BuyPressed then starts the purchase with callbacks that clear the loading state, and
 * GiveProducts grants the pack. Update closes the popup when time runs out.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using System.Collections.Generic;
using SimpleJSON;
using System;

public class OfferPopup : BasePopUp, IOfferUI
{
	[Header("Common")]
	public Image imgIllustration;
	public Text lblTimer;
	public GameObject imgCredits;
	public Text lblCreditisNumber;
	public Text lblPrice;
	public SpriteHolder[] imagesEx;
	public Text lblStaticTitle;

	[Header("Common for last piece and rank up")]
	public GameObject objCommonForTwoPacks;
	public Text lblTitle1;
	public Text lblTitle2;

	[Header("Rank up")]
	public GameObject objRankUp;
	public MapForgeReward forgeCard1;
	public MapForgeReward forgeCard2;

	[Header("Last piece")]
	public GameObject objLastPiece;
	public Transform titanPlace;

	[Header("Starter Pack")]
	public GameObject objStarterPack;
	public Transform titanPlaceStarter;
	public MapForgeReward[] forgeCardsStarter;
	public Text lblCreditsNumber;
	public Text titanNameTxt;
	public Text titanStarsTxt;
	public Image titanClassImg;
	public GameObject loadingPanel;

	/// <summary>
	/// Expiry timestamp: startTs plus a duration that Init chooses per offer type.
	/// </summary>
	private int endTs;
	private JSONClass data;
	private OfferTypes offerType;
	private int startTs;
	private object additinalData;
	/// <summary>
	/// Loader key for the spawned titan model, set only for last-part and starter-pack offers.
	/// </summary>
	private string IKey;
	private string titanObjUri;
	private GameObject titanObj;

	/// <summary>
	/// Offer key; for starter packs it is parsed as an int index into storeGeneralData.
	/// </summary>
	private string key;
	/// <summary>
	/// Store product suffix read in Init; the full product id is the bundle identifier, a dot, then
	/// this value.
	/// </summary>
	private string currentKey;
	
	private TitanCollectionData titanDataStored;

	public JSONClass GetData()
	{
		return data;
	}

	/// <summary>
	/// Releases the titan model first, while IKey and titanObjUri are still set, then drops the
	/// references to the scene objects.
	/// </summary>
	protected override void OnDestroyInternal()
	{
		CleanupTitan();
		titanObj = null;
		lblTimer = null;
		imgCredits = null;
		lblPrice = null;
		lblStaticTitle = null;
		objCommonForTwoPacks = null;
		lblTitle1 = null;
		lblTitle2 = null;
		objRankUp = null;
		forgeCard1 = null;
		forgeCard2 = null;
		objLastPiece = null;
		titanPlace = null;
		objStarterPack = null;
		titanPlaceStarter = null;
		lblCreditsNumber = null;
		titanNameTxt = null;
		titanStarsTxt = null;
		titanClassImg = null;
		loadingPanel = null;
		
		CleanUpUtils.CleanUp(ref forgeCardsStarter);
		CleanUpUtils.CleanUp(ref imgIllustration);
	}

	public void Init(OfferTypes offerType, string key, JSONClass data, int startTs, object additinalData, Action onDestroy)
	{
		SetOnDestroy(onDestroy);
		// Store errors are routed to PurchaseFailed so that a failed purchase clears the loading
		// state and closes the popup; this replaces any handler set earlier.
		StoreManager.Instance.onErrorCallback = PurchaseFailed;
		this.key = key;

		this.data = data;
		int delta = 0;
		// Credit offers take their duration from offersConst, and starter packs carry it in the
		// JSON "time" field. Any other type keeps delta 0 and expires at startTs.
		switch( offerType )
		{
		case OfferTypes.LAST_PART:
			delta = GameDataManager.Instance.offersConst["time_titan_last_part"].AsInt;
			break;
		case OfferTypes.TITAN_COMPLETED:
			delta = GameDataManager.Instance.offersConst["time_titan_completed"].AsInt;
			break;
		case OfferTypes.TITAN_CLAIM:
			delta = GameDataManager.Instance.offersConst["time_titan_claim"].AsInt;
			break;
		case OfferTypes.DOLLARS_SPENT:
		case OfferTypes.PLAYER_LEVEL_UP:
			delta = data["time"].AsInt;
			break;
		}
		// e.g. startTs 5000 with time_titan_claim 86400 gives endTs 91400.
		endTs = startTs + delta;
		this.offerType = offerType;
		this.startTs = startTs;
		this.additinalData = additinalData;

		// Releases any model from an earlier Init before a new one may be spawned.
		CleanupTitan();

		// Each case sets all four section objects, showing the section for its type and hiding the
		// others.
		switch (offerType)
		{
		case OfferTypes.TITAN_COMPLETED:
			objCommonForTwoPacks.SetActive(true);
			objRankUp.SetActive(true);
			objLastPiece.SetActive(false);
			objStarterPack.SetActive(false);

			CreateNewTitanOffer(additinalData);
			lblStaticTitle.text = LocalizationManager.Instance.GetText("tid_static_title_titan_complete");
			break;
		case OfferTypes.TITAN_CLAIM:
			objCommonForTwoPacks.SetActive(true);
			objRankUp.SetActive(true);
			objLastPiece.SetActive(false);
			objStarterPack.SetActive(false);

			CreateNewTitanOffer(additinalData);
			lblStaticTitle.text = LocalizationManager.Instance.GetText("tid_static_title_titan_claim");
			break;
		case OfferTypes.LAST_PART:
			objCommonForTwoPacks.SetActive(true);
			objRankUp.SetActive(false);
			objLastPiece.SetActive(true);
			objStarterPack.SetActive(false);

			lblStaticTitle.text = LocalizationManager.Instance.GetText("tid_static_title_last_part");
			// IKey must be set before CreateLastPartOffer spawns the titan; the completed and
			// claim cases spawn no model.
			IKey = "OfferTitan" + gameObject.GetInstanceID();
			CreateLastPartOffer(additinalData);
			break;
		case OfferTypes.DOLLARS_SPENT:
		case OfferTypes.PLAYER_LEVEL_UP:
			objCommonForTwoPacks.SetActive(false);
			objRankUp.SetActive(false);
			objLastPiece.SetActive(false);

			objStarterPack.SetActive(true);
			lblStaticTitle.text = LocalizationManager.Instance.GetText("tid_static_title_starter_pack");
			IKey = "OfferTitan" + gameObject.GetInstanceID();
			CreateStarterPackOffer(additinalData);
			string id = BundleVersionBindings.BundleIdentifier.ToLower();
			// Reads the product suffix under the lower-cased bundle identifier; key must parse as
			// an int.
			currentKey = GameDataManager.Instance.storeGeneralData[int.Parse(key)][id].Value;
			// The loading panel stays up until Initialized runs, which InternetReachable may do at
			// once if the store is already ready.
			loadingPanel.gameObject.SetActive(true);
			InternetReachable();
			break;
		}
		// "illustration" is 1-based: a value of 1 selects imagesEx[0], so it must lie between 1
		// and imagesEx.Length.
		imgIllustration.sprite = imagesEx[data["illustration"].AsInt - 1].Sprite;
	}

	/// <summary>
	/// Reads the price immediately when the store is initialized; otherwise it asks StoreManager to
	/// initialize and passes Initialized as the callback.
	/// </summary>
	public void InternetReachable()
	{
		if (StoreManager.Instance.IsInitialized())
		{
			Initialized();
		}
		else
		{
			StoreManager.Instance.InitializePurchasing(Initialized);
		}
	}

	/// <summary>
	/// Builds the full product id, e.g. bundle id "a.b" and currentKey "pack1" give "a.b.pack1",
	/// and shows that product's localized price. It relies on currentKey, which only the
	/// starter-pack path sets.
	/// </summary>
	public void Initialized()
	{
		loadingPanel.gameObject.SetActive(false);
		string productFullID = BundleVersionBindings.BundleIdentifier + "." + currentKey;
		// Products.WithID returns null for an unknown id, so the id must match a product known to
		// the store controller.
		Product product = StoreManager.m_StoreController.products.WithID(productFullID);
		lblPrice.text = product.metadata.localizedPriceString;
		Handheld.StopActivityIndicator();
	}

	void Update()
	{
		int ts = Utils.GetTimestamp();
		lblTimer.text = Utils.SecondsToDHMS(endTs - ts);

		// On expiry, refreshes the bars and closes; MainMenuController.Instance must exist here.
		if (endTs - ts < 0)
		{
			MainMenuController.Instance.RefreshBars();
			Close();
		}
	}

	/// <summary>
	/// additinalData must be a boxed int titan id, which names the titan in the title. The first
	/// forge package goes to forgeCard1 and every later one to forgeCard2. The price label is
	/// hidden because the cost is shown in credits.
	/// </summary>
	void CreateNewTitanOffer(object additinalData)
	{
		lblTitle1.text = string.Format(LocalizationManager.Instance.GetText("tid_new_titan_offer_NAME"), LocalizationManager.Instance.GetText("tid_collections_name_" + ((int)additinalData).ToString()));
		lblTitle2.text = LocalizationManager.Instance.GetText("tid_new_titan_offer_desc");

		int i = 0;
		foreach (KeyValuePair<string, JSONNode> cards in data["forge_packages"].AsObject)
		{
			if (i == 0)
				forgeCard1.Init(int.Parse(cards.Key), cards.Value.AsInt, true);
			else
				forgeCard2.Init(int.Parse(cards.Key), cards.Value.AsInt, true);
			i++;
		}

		imgCredits.SetActive(true);
		lblCreditisNumber.text = data["c"].Value;
		lblPrice.gameObject.SetActive(false);
	}

	/// <summary>
	/// Spawns the titan whose id is in additinalData, scaled 100 for healer or support and 140
	/// otherwise. Each part the player's titan lacks gets newPieceShader with a fully transparent
	/// white and green.
	/// </summary>
	void CreateLastPartOffer(object additinalData)
	{
		lblTitle1.text = string.Format(LocalizationManager.Instance.GetText("tid_last_part_offer_NAME"), LocalizationManager.Instance.GetText("tid_collections_name_" + ((int)additinalData).ToString()));
		lblTitle2.text = LocalizationManager.Instance.GetText("tid_last_part_offer_desc");

		imgCredits.SetActive(true);
		lblCreditisNumber.text = data["c"].Value;
		lblPrice.gameObject.SetActive(false);
		//set up titans
		TitanCollectionData titanData = GameDataManager.Instance.titanTypes[(int)additinalData];
		Utils.InstantiateTitan(null, titanData, out titanObj, out titanObjUri, IKey, null, false, false);
		titanObj.transform.SetParent(titanPlace.transform);
		titanObj.transform.localRotation = Quaternion.Euler(new Vector3(0, 180, 0));
		titanObj.transform.localPosition = Vector3.zero;
		titanObj.transform.localScale = Vector3.one * (titanData.titanClass == TitanClass.HEALER || titanData.titanClass == TitanClass.SUPPORT? 100 : 140);
		// The player's titan is looked up by the same id as a string and must already exist.
		Titan title = PlayerManager.Instance.player.titans[((int)additinalData).ToString()];
		Mech m = titanObj.GetComponent<Mech>();
		Color col = Color.white;
		col.a = 0.0f;
		
		if (title.body == null)
		{
			m.SetShaderBodyPart(SharedImagesManagerEx.Instance.newPieceShader, TitanPartType.BODY, TitanArm.NONE, col, Color.green);
		}

		if (title.legs == null)
		{
			m.SetShaderBodyPart(SharedImagesManagerEx.Instance.newPieceShader, TitanPartType.LEGS, TitanArm.NONE, col, Color.green);
		}

		if (title.arm_left == null)
		{
			m.SetShaderBodyPart(SharedImagesManagerEx.Instance.newPieceShader, TitanPartType.ARM, TitanArm.LEFT, col, Color.green);
		}
		
		if (title.arm_right == null)
		{
			m.SetShaderBodyPart(SharedImagesManagerEx.Instance.newPieceShader, TitanPartType.ARM, TitanArm.RIGHT, col, Color.green);
		}
	}

	/// <summary>
	/// Forge card slots past the package count are hidden, so a reused popup shows no leftover
	/// cards.
	/// </summary>
	void CreateStarterPackOffer(object additinalData)
	{
		imgCredits.SetActive(false);
		lblPrice.gameObject.SetActive(true);
		lblPrice.text = LocalizationManager.Instance.GetText("tid_loading_price");

		int i = 0;
		foreach (KeyValuePair<string, JSONNode> cards in data["forge_packages"].AsObject)
		{
			forgeCardsStarter[i].Init(int.Parse(cards.Key), cards.Value.AsInt, true);
			forgeCardsStarter[i].gameObject.SetActive(true);
			i++;
		}

		for (; i < forgeCardsStarter.Length; i++)
		{
			forgeCardsStarter[i].gameObject.SetActive(false);
		}

		lblCreditsNumber.text = data["c"].Value;
		
		// The name, stars, class icon and model come from the titan of the first element of
		// "pieces", which must exist.
		JSONArray pieces = data["pieces"].AsArray;

		JSONClass titanJson = pieces[0].AsObject;
		TitanCollectionData titanData = GameDataManager.Instance.titanTypes[titanJson["titan"].AsInt];

		titanDataStored = titanData;
		
		titanNameTxt.text = titanData.name;
		titanStarsTxt.text = titanData.Stars.ToString();
		titanClassImg.sprite = SharedImagesManagerEx.Instance.GetClassIcon(titanData.titanClass);
		titanClassImg.preserveAspect = true;

		Utils.InstantiateTitan(null, titanData, out titanObj, out titanObjUri, IKey, null, false, false);
		titanObj.transform.SetParent(titanPlaceStarter.transform);
		titanObj.transform.localRotation = Quaternion.Euler(new Vector3(0, 180, 0));
		titanObj.transform.localPosition = Vector3.zero;
		// Healer and support titans are scaled to 85, all other classes to 110.
		titanObj.transform.localScale = Vector3.one * (titanData.titanClass == TitanClass.HEALER || titanData.titanClass == TitanClass.SUPPORT? 85 : 110);
	}

	public void SetPrice(string p)
	{
		lblPrice.text = p;
	}

	/// <summary>
	/// For starter-pack types, passes the whole JSON and the product suffix to GiveOffers, then
	/// removes the offer by "level" or "type". For other types nothing is granted here, but the
	/// refresh, close and alert below still run.
	/// </summary>
	public void GiveProducts()
	{
		switch (offerType)
		{
		case OfferTypes.DOLLARS_SPENT:
		case OfferTypes.PLAYER_LEVEL_UP:
				Debug.Log("Giving all things here");

			string id = BundleVersionBindings.BundleIdentifier.ToLower();
			PlayerManager.Instance.player.GiveOffers(data, GameDataManager.Instance.storeGeneralData[int.Parse(key)][id].Value);
			break;
		}

		switch (offerType)
		{
		case OfferTypes.PLAYER_LEVEL_UP:
			PlayerManager.Instance.player.offers[OfferTypes.PLAYER_LEVEL_UP].Remove(data["level"].Value);
			break;
		case OfferTypes.DOLLARS_SPENT:
			PlayerManager.Instance.player.offers[OfferTypes.DOLLARS_SPENT].Remove(data["type"].Value);
			break;
		}
		
		MainMenuController.Instance.RefreshBars();
		MegaManager.Instance.topBar.UpdateTopBar();
		Close();
		Handheld.StopActivityIndicator();
		PopupManager.Instance.ShowAlertPopup(LocalizationManager.Instance.GetText("tid_offer_purchase_complete"), LocalizationManager.Instance.GetText("tid_offer_purchase_complete_desc"), null);
	}

	/// <summary>
	/// Destroys the model through CachingLoader only when one exists and the loader is available;
	/// the uri is cleared in every case.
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

	protected override void OnCloseInternal()
	{
	}
	#endregion
	public void ClosePressed()
	{
		SoundManager.instance.PlayClick(ButtonClicks.BACK);
		Close();
	}

	/// <summary>
	/// Plays the back click, closes the popup and returns true.
	/// </summary>
	public override bool ClosePressedHandler()
	{
		ClosePressed();
		return true;
	}

	/// <summary>
	/// Credit offers check only the credit cost from data["c"]. On success they remove it, grant
	/// the rewards, send a claim command with the titan id and remove the offer. On a shortage the
	/// popup is hidden, the store opens with the money value from ResourcesAvailable, an error
	/// click plays, and the method returns early. Starter packs start a store purchase instead.
	/// </summary>
	public void BuyPressed()
	{
		switch (offerType)
		{
		case OfferTypes.TITAN_COMPLETED:
			int bank = 0;
			int gold = 0;
			int money = 0;
			bool aRes = PlayerManager.Instance.player.ResourcesAvailable(0, 0, data["c"].AsInt, out bank, out gold, out money);
			//buy complete pack
			if (aRes)
			{
				SoundManager.instance.playSound(Sounds.SID_UNVEIL_REWARD);
				PlayerManager.Instance.player.RemoveResources(0, 0, data["c"].AsInt, "buy_offer_" + offerType.ToString(), "offer", false);
				MegaManager.Instance.topBar.UpdateTopBar();
				foreach (KeyValuePair<string, JSONNode> node in data["forge_packages"].AsObject)
				{
					PlayerManager.Instance.player.forge.AddFree(int.Parse(node.Key), node.Value.AsInt);
				}
				// The claim command and the offer removal both use the titan id from
				// additinalData, which must be a boxed int.
				CommandManager.Instance.SendOfferClaimCommand("titan_completed", (int)additinalData);
				
				// Offer entries are keyed by the titan id as a string.
				PlayerManager.Instance.player.offers[OfferTypes.TITAN_COMPLETED].Remove(((int)additinalData).ToString());
			}
			else
			{
				// Hides without calling Close and returns before the refresh and the alert.
				gameObject.SetActive(false);
				PopupManager.Instance.ShowPopupStore(money);
				SoundManager.instance.PlayClick(ButtonClicks.ERROR);
				return;
			}

			MainMenuController.Instance.RefreshBars();
			Close();
			PopupManager.Instance.ShowAlertPopup(LocalizationManager.Instance.GetText("tid_offer_purchase_complete"), LocalizationManager.Instance.GetText("tid_offer_purchase_complete_desc"), null);
			break;
		case OfferTypes.TITAN_CLAIM:
			int bank_1 = 0;
			int gold_1 = 0;
			int money_1 = 0;
			bool aRes_1 = PlayerManager.Instance.player.ResourcesAvailable(0, 0, data["c"].AsInt, out bank_1, out gold_1, out money_1);
			//buy complete pack
			if (aRes_1)
			{
				SoundManager.instance.playSound(Sounds.SID_UNVEIL_REWARD);
				PlayerManager.Instance.player.RemoveResources(0, 0, data["c"].AsInt, "buy_offer_" + offerType.ToString(), "offer", false);
				MegaManager.Instance.topBar.UpdateTopBar();
				foreach (KeyValuePair<string, JSONNode> node in data["forge_packages"].AsObject)
				{
					PlayerManager.Instance.player.forge.AddFree(int.Parse(node.Key), node.Value.AsInt);
				}
				CommandManager.Instance.SendOfferClaimCommand("titan_claim", (int)additinalData);
				
				PlayerManager.Instance.player.offers[OfferTypes.TITAN_CLAIM].Remove(((int)additinalData).ToString());
			}
			else
			{
				gameObject.SetActive(false);
				PopupManager.Instance.ShowPopupStore(money_1);
				SoundManager.instance.PlayClick(ButtonClicks.ERROR);
				return;
			}
			
			MainMenuController.Instance.RefreshBars();
			Close();
			PopupManager.Instance.ShowAlertPopup(LocalizationManager.Instance.GetText("tid_offer_purchase_complete"), LocalizationManager.Instance.GetText("tid_offer_purchase_complete_desc"), null);
			break;
		case OfferTypes.LAST_PART:
			int bank_2 = 0;
			int gold_2 = 0;
			int money_2 = 0;
			//buy last piece
			bool aRes_2 = PlayerManager.Instance.player.ResourcesAvailable(0, 0, data["c"].AsInt, out bank_2, out gold_2, out money_2);
			if (aRes_2)
			{
				SoundManager.instance.playSound(Sounds.SID_UNVEIL_REWARD);
				PlayerManager.Instance.player.RemoveResources(0, 0, data["c"].AsInt, "buy_offer_" + offerType.ToString(), "offer", false);
				MegaManager.Instance.topBar.UpdateTopBar();
				Titan title = PlayerManager.Instance.player.titans[((int)additinalData).ToString()];
				PlayerTitanPart pifTmp = null;
				// Grants a single missing part, checked in the order body, legs, then either arm.
				// DataToId builds the partInfo key from attack type, category, part type,
				// modification and class. Body and legs use AttackType.NONE, while arms use the
				// titan's own attack type.
				if (title.body == null)
				{
					TitanCollectionData titanData = GameDataManager.Instance.titanTypes[(int)additinalData];
					TitanClass titanClass = titanData.titanClass;
					TitanPartType partType = TitanPartType.BODY;
					AttackType titanArm = AttackType.NONE;

					TitanCategory cat = titanData.category;
					TitanPartModification modif = titanData.modification;
					modif = titanData.modification;

					string pifKeyTmp = TitanPart.DataToId(titanArm, cat, partType, modif, titanClass);
					TitanPart titanPart = GameDataManager.Instance.partInfo[pifKeyTmp];
					pifTmp = new PlayerTitanPart(titanPart, TitanSubCategory.COMMON, string.Empty, true);
					bool lootboxPart = false;
					PlayerManager.Instance.player.AddTitanPart(pifTmp, ref lootboxPart);
				}
				else if (title.legs == null)
				{
					TitanCollectionData titanData = GameDataManager.Instance.titanTypes[(int)additinalData];
					TitanClass titanClass = titanData.titanClass;
					TitanPartType partType = TitanPartType.LEGS;
					AttackType titanArm = AttackType.NONE;

					TitanCategory cat = titanData.category;
					TitanPartModification modif = titanData.modification;
					TitanSubCategory sub = TitanSubCategory.COMMON;
					modif = titanData.modification;
					string pifKeyTmp = TitanPart.DataToId(titanArm, cat, partType, modif, titanClass);
					TitanPart titanPart = GameDataManager.Instance.partInfo[pifKeyTmp];
					pifTmp = new PlayerTitanPart(titanPart, TitanSubCategory.COMMON, string.Empty, true);
					bool lootboxPart = false;
					PlayerManager.Instance.player.AddTitanPart(pifTmp, ref lootboxPart);
				}
				else if (title.arm_right == null || title.arm_left == null)
				{
					TitanCollectionData titanData = GameDataManager.Instance.titanTypes[(int)additinalData];
					TitanClass titanClass = titanData.titanClass;
					TitanPartType partType = TitanPartType.ARM;
					AttackType titanArm = titanData.attackType;

					TitanCategory cat = titanData.category;
					TitanPartModification modif = titanData.modification;
					modif = titanData.modification;

					string pifKeyTmp = TitanPart.DataToId(titanArm, cat, partType, modif, titanClass);
					TitanPart titanPart = GameDataManager.Instance.partInfo[pifKeyTmp];
					pifTmp = new PlayerTitanPart(titanPart, TitanSubCategory.COMMON, string.Empty, true);
					bool lootboxPart = false;
					PlayerManager.Instance.player.AddTitanPart(pifTmp, ref lootboxPart);
				}
				else
				{
					// When no part is missing, nothing is granted and no claim command is sent,
					// but the offer entry is still removed below.
					Debug.LogError("Offer: Titan was already completed!!!");
				}
				if (pifTmp != null)
				{
					// The claim carries the new part's uid, which must parse as an int.
					CommandManager.Instance.SendOfferClaimCommand("titan_last_part", (int)additinalData, new List<int> { int.Parse(pifTmp.uid) });
				}
				PlayerManager.Instance.player.offers[OfferTypes.LAST_PART].Remove(((int)additinalData).ToString());

				MainMenuController.Instance.RefreshBars();
				Close();
				PopupManager.Instance.ShowAlertPopup(LocalizationManager.Instance.GetText("tid_offer_purchase_complete"), LocalizationManager.Instance.GetText("tid_offer_purchase_complete_desc"), null);
			}
			else
			{
				gameObject.SetActive(false);
				PopupManager.Instance.ShowPopupStore(money_2);
				SoundManager.instance.PlayClick(ButtonClicks.ERROR);
				return;
			}
			break;
		case OfferTypes.PLAYER_LEVEL_UP:
		case OfferTypes.DOLLARS_SPENT:
				SoundManager.instance.playSound(Sounds.SID_UNVEIL_REWARD);
			// The loading panel and the activity indicator stay up until PurchaseProcessed or
			// PurchaseFailed runs.
			loadingPanel.SetActive(true);
			Handheld.StartActivityIndicator();
			// Buys by the product suffix, with PurchaseProcessed as the callback and this popup
			// passed along.
			StoreManager.Instance.BuyProductID(currentKey, true, PurchaseProcessed, this);
			break;
		}
	}

	/// <summary>
	/// The store error handler set in Init clears the loading state and closes the popup.
	/// </summary>
	private void PurchaseFailed()
	{
		PurchaseProcessed();	
		Close();
	}

	/// <summary>
	/// Clears only the loading state and grants nothing itself.
	/// </summary>
	private void PurchaseProcessed()
	{
		Handheld.StopActivityIndicator();
		loadingPanel.gameObject.SetActive(false);
	}
}
