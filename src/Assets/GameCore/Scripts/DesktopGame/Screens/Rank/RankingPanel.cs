/*
 * Ranking screen with hall of fame, tournament and alliance tabs. Init or a tab change starts
 * GetRanking, which sends a GET request. Its callback OnHTTPResult parses the JSON and passes the
 * data to FillData, which fills the top slots, the player's own slot, the viewport layout and the
 * season timer. Any failure opens a popup that offers to retry or close. Update moves the timer
 * using the _startTs and _endTs values that FillData sets. FillAwards rebuilds the prize tables
 * from game data, and an alliance detail screen can replace the list.
 */
using System.Collections;

using UnityEngine;
using UnityEngine.UI;

using SimpleJSON;

public class RankingPanel : MonoBehaviour
{
	// URL formats
	const string RankingUrlFormat = "/pvp/ranking";

	// Controls
	public BlockerMessager blocker;
	public Transform root;
	public GameObject objWaiting;
	public Transform loaded;
	/// <summary>
	/// Set to true when GetRanking starts and back to false in OnHTTPResult. ClosePressed checks it
	/// before stopping the coroutine.
	/// </summary>
	bool loading;
	/// <summary>
	/// Handle of the last started GetRanking coroutine. OnHTTPResult clears it, and tab changes
	/// stop it before starting a new one.
	/// </summary>
	Coroutine coroutine;

	public Toggle toggleHallOfFame;
	public Toggle toggleTournament;
	public Toggle toggleAlliance;
	public ScrollRect scrollRect;
	public GameObject rankingTable;
	public GameObject pricesTable;
	public GameObject pricesRoot;
	public GameObject pricesTableAlliance;
	public GameObject pricesRootAlliance;
	public Button checkPricesButton;
	public Button backToRankingButton;
	public GameObject PriceTabPrefab;

	public Text lblTimer;
	public Slider sliderTimer;

	public RectTransform rootNoTitleNoPlayer;
	public RectTransform rootNoTitlePlayer;

	public RankingSlot mySlot;
	public RankingSlot[] slots;
	/// <summary>
	/// Tab whose data is shown or loading. Comparing it with the three toggles chooses the timer
	/// length, the slider, the prize button and which prize table opens.
	/// </summary>
	public Toggle currentToggle;

	public MyAllianceRankingScreen allianceRankingScreen;

	/// <summary>
	/// Season end and start in Utils.GetTimestamp units. Update does nothing while _startTs is 0,
	/// and it zeroes _endTs once the end has passed.
	/// </summary>
	int _endTs;
	int _startTs;

	/// <summary>
	/// Clears the serialized references when the panel is destroyed. The slot array and the two
	/// buttons go through CleanUpUtils.CleanUp.
	/// </summary>
	void OnDestroy()
	{
		PriceTabPrefab = null;
		lblTimer = null;

		rootNoTitleNoPlayer = null;
		rootNoTitlePlayer = null;

		mySlot = null;
		coroutine = null;

		scrollRect = null;
		rankingTable = null;
		pricesTable = null;
		pricesRoot = null;
        root = null;
        objWaiting = null;
        loaded = null;
		CleanUpUtils.CleanUp(ref slots);
		CleanUpUtils.CleanUp(ref checkPricesButton);
		CleanUpUtils.CleanUp(ref backToRankingButton);
	}

	void Update()
	{
		if (_startTs == 0)
		{
			return;
		}

		int now = Utils.GetTimestamp();

		// Once the season end has passed, the timer is hidden and _endTs is zeroed, so later
		// frames skip both branches.
		if (_endTs > 0 && _endTs <= now)
		{
			sliderTimer.gameObject.SetActive(false);
			lblTimer.gameObject.SetActive(false);
			_endTs = 0;
			return;
		}

		if (_endTs > 0)
		{
			// The fill starts at 0.12 and grows with the elapsed share of the season. With start
			// 1000, end 2000 and now 1500, it is 0.12 + (1 - 500/1000) = 0.62.
			sliderTimer.value = 0.12f + (1 - ((float)(_endTs - now) / (_endTs - _startTs)));
			lblTimer.text = Utils.SecondsToDHMS(_endTs - now);
		}
	}

	/// <summary>
	/// Puts the screen in its loading state, makes ClosePressed the top bar's back action and
	/// requests the ranking of the active tab. If neither of the first two toggles is on, it uses
	/// alliances.
	/// </summary>
	public void Init()
	{
		allianceRankingScreen.gameObject.SetActive(false);

		blocker.gameObject.SetActive(true);
		blocker.Init("tid_loading");

		MegaManager.Instance.topBar.HidePlayerInfo();
		MegaManager.Instance.topBar.ShowSimpleInfo(LocalizationManager.Instance.GetText("tid_rankings_screen"));
		MegaManager.Instance.topBar.primeryBackButtonAction = ClosePressed;

		rankingTable.gameObject.SetActive(true);
		loaded.gameObject.SetActive(false);
		objWaiting.gameObject.SetActive(true);

		if (toggleHallOfFame.isOn)
		{
			coroutine = StartCoroutine(GetRanking("global"));
			currentToggle = toggleHallOfFame;
		}
		else if (toggleTournament.isOn)
		{
			coroutine = StartCoroutine(GetRanking("pvp"));
			currentToggle = toggleTournament;
		}
		else
		{  
			coroutine = StartCoroutine(GetRanking("alliances"));
			currentToggle = toggleAlliance;
		}
		pricesTable.gameObject.SetActive(false);
		pricesTableAlliance.gameObject.SetActive(false);
		backToRankingButton.gameObject.SetActive(false);

		// The prize lists are rebuilt on every Init, so they follow the current ranking names.
		FillAwards();
	}

	/// <summary>
	/// Destroys the old prize rows under both roots. It then adds one PrizeSlot per reward entry,
	/// numbered from 1: first for the current PvP ranking, then for the current alliance ranking.
	/// </summary>
	void FillAwards()
	{
		foreach (Transform child in pricesRoot.transform)
		{
			Destroy(child.gameObject);
		}

		foreach (Transform child in pricesRootAlliance.transform)
		{
			Destroy(child.gameObject);
		}

		int pos = 1;

		string key = "rewards_" + PVPCommunicationManager.currentRanking;
		// If no table exists for the current ranking, the tournament table is used.
		var reward = GameDataManager.Instance.pvpRewards.ContainsKey(key) ?
				GameDataManager.Instance.pvpRewards[key] : GameDataManager.Instance.pvpRewards["rewards_tournament"];
		
		foreach (var item in reward)
		{
			GameObject go = ObjectsInstantiator.LoadObject(PriceTabPrefab);
			// SetParent keeps the world transform, so the local scale, position and rotation are
			// reset afterwards to place the row inside the layout.
			go.transform.SetParent(pricesRoot.transform);
			go.transform.localScale = Vector3.one;
			go.transform.localPosition = Vector3.zero;
			go.transform.localRotation = Quaternion.identity;
			go.GetComponent<PrizeSlot>().Init(pos, item);
			++pos;
		}
		//Alliances

		pos = 1;

		key = "rewards_" + PVPCommunicationManager.currentRankingAlliances;
		// If no table exists for the current alliance ranking, the generic alliance table is used.
		var reward2 = GameDataManager.Instance.pvpRewardsAlliances.ContainsKey(key) ?
				GameDataManager.Instance.pvpRewardsAlliances[key] : GameDataManager.Instance.pvpRewardsAlliances["rewards_alliance"];
		
		foreach (var item in reward2)
		{
			GameObject go = ObjectsInstantiator.LoadObject(PriceTabPrefab);
			go.transform.SetParent(pricesRootAlliance.transform);
			go.transform.localScale = Vector3.one;
			go.transform.localPosition = Vector3.zero;
			go.transform.localRotation = Quaternion.identity;
			go.GetComponent<PrizeSlot>().Init(pos, item);
			++pos;
		}
	}

	/// <summary>
	/// Applies a successful response: it scrolls to the top, updates trophies, fills the
	/// leaderboard, builds the player's own row, picks the viewport rect, and sets the prize button
	/// and the timer.
	/// </summary>
	void FillData(JSONClass objResponse)
	{
		// Keeps x and sets y to 0, which moves the list back to its top.
		root.GetComponent<RectTransform>().anchoredPosition = new Vector2(root.GetComponent<RectTransform>().anchoredPosition.x, 0);

		if (objResponse.ContainsKey("trophies"))
		{
			JSONClass trophies = objResponse["trophies"].AsObject;
			// The trophy count for the current ranking is stored on the player and shown in the
			// top bar.
			PlayerManager.Instance.player.trophies = trophies[PVPCommunicationManager.currentRanking].AsInt;
			MegaManager.Instance.topBar.UpdateTrophies(true);
		}

		bool isAlliance = currentToggle == toggleAlliance;

		// Positions start at 1
		var index = 0;
		// Slots
		JSONArray topResponse = objResponse["leaderboard"].AsArray;

		// The entry at index i goes to slots[i] with position i + 1.
		for (int count = topResponse.Count; index < count; index++)
		{
			slots[index].gameObject.SetActive(true);

			var obj = topResponse[index].AsObject;

			slots[index].Init(this, index + 1, obj, isAlliance);
		}

		// index continues from the first loop, so only slots without an entry are hidden.
		for (int count = slots.Length; index < count; index++)
		{
			slots[index].gameObject.SetActive(false);
		}


		// My slot
		bool hasMySlot = false;

		// The own row needs a defense building level above 0, the same test GetRanking sends as
		// the activate flag.
		if (PlayerManager.Instance.player.GetBuildingLevelByBuildingType(BuildingType.DEFENSE) > 0)
		{
			// The player's position is read from the "position" object, under the key given by the
			// response's "ranking" value.
			int position = objResponse["position"].AsObject[objResponse["ranking"].Value].AsInt;
			hasMySlot = true;

			JSONClass obj = null;

			if (!isAlliance)
			{
				obj = new JSONClass();

				if (currentToggle == toggleTournament)
				{
					obj["trophies"] = new JSONData(PlayerManager.Instance.player.trophies);
				}
				else
				{
					obj["trophies"] = new JSONData(objResponse["trophies"].AsObject["global"].AsInt);
				}
				
				obj["name"] = PlayerManager.Instance.GetPlayerName();
				obj["power"] = PlayerManager.Instance.player.totalPower.ToString();
				obj["icon"] = PlayerManager.Instance.player.allianceData.icon.ToString();
			}
			else if (PlayerManager.Instance.player.allianceData.allianceId > 0)
			{
				Player player = PlayerManager.Instance.player;
				AlliancePlayer allianceData = player.allianceData;
				JSONClass response = objResponse["alliance"].AsObject;

				obj = new JSONClass();
				obj.Add("name", new JSONData(allianceData.allianceName));
				obj.Add("power", new JSONData(response["power"].AsInt));
				obj.Add("flag", new JSONData(player.allianceFlag.ToString()));
				obj.Add("alliance", new JSONData(allianceData.allianceId));
				obj.Add("members", new JSONData(response["members"].AsInt));
				obj.Add("trophies", new JSONData(player.trophies));
			}

			hasMySlot = obj != null;

			if (hasMySlot)
			{
				mySlot.Init(this, position, obj, isAlliance);
			}
		}

		mySlot.gameObject.SetActive(hasMySlot);

		// With an own row the viewport copies the position and size of rootNoTitleNoPlayer, and
		// without one it copies rootNoTitlePlayer.
		RectTransform rt = hasMySlot ? rootNoTitleNoPlayer : rootNoTitlePlayer;
		var trScrollRect = scrollRect.viewport.transform as RectTransform;
		trScrollRect.anchoredPosition = rt.anchoredPosition;
		trScrollRect.sizeDelta = rt.sizeDelta;
		backToRankingButton.gameObject.SetActive(false);
		// The prize button is hidden for hall of fame, because CheckPricesPressed only has
		// tournament and alliance tables.
		checkPricesButton.gameObject.SetActive(currentToggle != toggleHallOfFame);

		// Timer
		_endTs = objResponse["end"].AsInt;
		// Start = end minus the season length from globals. The tournament uses PVP_TIME and the
		// other tabs use ALLIANCE_TIME. For example, end 5000 with a length of 3000 gives start
		// 2000.
		_startTs = _endTs - GameDataManager.Instance.GetGlobal(currentToggle == toggleTournament ? GLOBAL.PVP_TIME : GLOBAL.ALLIANCE_TIME).AsInt;
		sliderTimer.gameObject.SetActive(currentToggle != toggleHallOfFame);
	}

	/// <summary>
	/// Data passed through HTTPWrapper with each request to the result callback.
	/// </summary>
	private struct OnPvPRankingData
	{
		public string ranking;
	}

	/// <summary>
	/// Adds nothing to the form, because GetRanking puts every parameter in the query string.
	/// </summary>
	static void OnHTTPInit(IFormWrapper form, OnPvPRankingData data)
	{}

	/// <summary>
	/// A transport error, or a body whose status is not "success", goes to HandleError. Success
	/// fills the data, then shows the list and hides the blocker and spinner. In every case the
	/// loading flag and the coroutine handle are cleared afterwards.
	/// </summary>
	void OnHTTPResult(string error, string text, OnPvPRankingData data)
	{
		if (!string.IsNullOrEmpty(error))
		{
			HandleError("ranking_error_connecting");
		}
		else
		{
			JSONClass doc = JSON.Parse(text).AsObject;

			if (doc != null && doc["status"].Value == "success")
			{
				FillData(doc["data"].AsObject);

				loaded.gameObject.SetActive(true);

				blocker.gameObject.SetActive(false);
				objWaiting.gameObject.SetActive(false);
			}
			else
			{
				HandleError("pvp_error_parsing_data");
			}
		}

		loading = false;
		coroutine = null;
	}

	/// <summary>
	/// Builds the request and sends it, then yields once. The response arrives later in
	/// OnHTTPResult, so loading stays true after the coroutine itself ends.
	/// </summary>
	public IEnumerator GetRanking(string ranking)
	{
		loading = true;

		objWaiting.gameObject.SetActive(true);
		loaded.gameObject.SetActive(false);

		var buildingData = PlayerManager.Instance.player.GetBuildingByBuildingType(BuildingType.DEFENSE);
		// Tells the server whether PvP is unlocked, judged by the defense building level.
		var pvpUnlocked = buildingData.currentLevel > 0;

		var url = "https://" + ConnectionManager.Instance.GetUrl(ConnectionManager.SERVICE.GAME);
		var endpoint = string.Format(RankingUrlFormat);
		// Example: for ranking "pvp" when unlocked, the query is "?ranking=pvp&activate=true"
		// followed by the common params. bool.ToString gives "True", so it is lowercased.
		var query = string.Format("?ranking={0}&activate={1}{2}", ranking, pvpUnlocked.ToString().ToLower(), ConnectionManager.Instance.GetCommonParams());

		// Build request
		var form = new HTTPWrapper<OnPvPRankingData>(Constants.ServicesSignature, url, endpoint, query, StartCoroutine, OnHTTPInit, OnHTTPResult, EHTTPMethod.Get);

		// Send params
		var customData = new OnPvPRankingData
		{
			ranking = ranking

		};

		// Send it
		form.Send(customData);

		yield return null;
	}

	/// <summary>
	/// Shows a two-choice popup with fixed localized texts, whatever error key is passed. The
	/// answer goes to ErrorHandled.
	/// </summary>
	public void HandleError(string error)
	{
		string title = LocalizationManager.Instance.GetText("tid_ranking_error_searching_title");
		string desc = LocalizationManager.Instance.GetText("tid_ranking_error_desc");

		string c1 = LocalizationManager.Instance.GetText("tid_ranking_error_c1");
		string c2 = LocalizationManager.Instance.GetText("tid_ranking_error_c2");

		PopupManager.Instance.ShowPopupChoice(title, desc, c1, c2, ErrorHandled);
	}

	/// <summary>
	/// true retries with a full Init. false removes the top bar back action and closes the screen.
	/// </summary>
	public void ErrorHandled(bool res)
	{
		if (res)
		{
            Init();
		}
		else
		{
			MegaManager.Instance.topBar.primeryBackButtonAction = null;
			ClosePressed();
		}
	}

	/// <summary>
	/// Stops the pending coroutine only while loading is true, then hands closing to
	/// MainMenuController.
	/// </summary>
	public void ClosePressed()
	{
		if (loading)
		{
			StopCoroutine(coroutine);
			loading = false;
		}

		MegaManager.Instance.topBar.HideSimpleInfo();

		MainMenuController.Instance.RankingClosePressed();
	}

	/// <summary>
	/// Refetches only when the toggle now on differs from currentToggle, or for alliances while the
	/// alliance detail screen is open, so repeated events on the same tab do not reload. Every call
	/// ends on the ranking table with the detail screen hidden.
	/// </summary>
	public void ToggleChanged()
	{
		pricesTable.gameObject.SetActive(false);
		pricesTableAlliance.gameObject.SetActive(false);
		rankingTable.gameObject.SetActive(true);

		if ((currentToggle != toggleHallOfFame) && toggleHallOfFame.isOn)
		{
			currentToggle = toggleHallOfFame;

			if (coroutine != null)
			{
				StopCoroutine(coroutine);
			}

			coroutine = StartCoroutine(GetRanking("global"));

			blocker.gameObject.SetActive(true);
			blocker.Init("tid_loading");

			// currentToggle is already hall of fame, so this hides the slider and the prize
			// button.
			BackToRankingPressed();
		}
		else if ((currentToggle != toggleTournament) && toggleTournament.isOn)
		{
			currentToggle = toggleTournament;

			if (coroutine != null)
			{
				StopCoroutine(coroutine);
			}

			blocker.gameObject.SetActive(true);
			blocker.Init("tid_loading");
			coroutine = StartCoroutine(GetRanking("pvp"));
		}
		else if ((currentToggle != toggleAlliance && toggleAlliance.isOn) || (allianceRankingScreen.gameObject.activeSelf && toggleAlliance.isOn))
		{
			currentToggle = toggleAlliance;

			if (coroutine != null)
			{
				StopCoroutine(coroutine);
			}

			blocker.gameObject.SetActive(true);
			blocker.Init("tid_loading");
			coroutine = StartCoroutine(GetRanking("alliances"));
		}

		allianceRankingScreen.gameObject.SetActive(false);
	}

	/// <summary>
	/// Shows the prize table that matches the tab. For hall of fame neither table is shown.
	/// </summary>
	public void CheckPricesPressed()
	{
		sliderTimer.gameObject.SetActive(true);
		rankingTable.gameObject.SetActive(false);
		pricesTable.gameObject.SetActive(currentToggle == toggleTournament);
		pricesTableAlliance.gameObject.SetActive(currentToggle == toggleAlliance);
		checkPricesButton.gameObject.SetActive(false);
		backToRankingButton.gameObject.SetActive(true);
	}

	public void BackToRankingPressed()
	{
		sliderTimer.gameObject.SetActive(currentToggle != toggleHallOfFame);
		pricesTable.gameObject.SetActive(false);
		pricesTableAlliance.gameObject.SetActive(false);
		rankingTable.gameObject.SetActive(true);
		checkPricesButton.gameObject.SetActive(currentToggle != toggleHallOfFame);
		backToRankingButton.gameObject.SetActive(false);
	}

	/// <summary>
	/// Called from a RankingSlot flag. It hides the list, shows the blocker and opens the alliance
	/// detail screen for that id.
	/// </summary>
	public void AlliancePressed(int id)
	{
		blocker.gameObject.SetActive(true);
		blocker.Init("tid_loading");

		loaded.gameObject.SetActive(false);

		allianceRankingScreen.gameObject.SetActive(true);
		allianceRankingScreen.Init(id, null, this);
	}

	/// <summary>
	/// Shows the ranking list again and hides the alliance detail screen.
	/// </summary>
	public void BackFromAlliance()
	{
		loaded.gameObject.SetActive(true);
		allianceRankingScreen.gameObject.SetActive(false);
	}
}
