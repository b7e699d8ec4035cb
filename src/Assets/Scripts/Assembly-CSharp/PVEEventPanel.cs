/*
 * Drives the PVE event screen: Open sets up the top bar, refreshes the event header, shows the
 * ranking view, requests the ranking and fills the reward list. UpdateEventView reads the current
 * event from the events manager into _currentEvent, and both FillRewards and the launch button
 * rely on it. Each frame while the panel is active, Update compares the manager's started state
 * with the last one seen. On a change it rebuilds the header; otherwise it advances the slider and
 * countdown. Ranking and reward rows come from pools that grow by cloning PlayerSlot and
 * DefaultRewardSlot and hide unused entries.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

public partial class PVEEventPanel : MonoBehaviour
{
	/// <summary>
	/// Localization keys; kEventNameFormat takes the event id, so event 7 looks up
	/// tid_pveevent_name_7, and kEventDesc is formatted with the titan name.
	/// </summary>
	private const string kShowRewards = "tid_rewards";
	private const string kShowRanking = "tid_ranking_global";
	private const string kEventAvailableTime = "tid_pveevent_ongoingeventtime";
	private const string kTimeToNextEvent = "tid_pveevent_nexteventtime";
	private const string kEventNameFormat = "tid_pveevent_name_{0}";
	private const string kEventDesc = "tid_pveevent_desc";
	
	public GameObject EventPanelGO;
	
	public GameObject SpinnerGO;
	
	public GameObject RankingErrorGO;
	
	public GameObject EmptyRankingGO;
	
	public GameObject RankingViewGO;
	
	public GameObject RewardsViewGO;
	
	public PVEEventRankingSlot PlayerSlot;
	
	public PVEEventRewardSlot DefaultRewardSlot;
	
	public RectTransform ScrollContentRect;
	
	public Text EventNameTxt;
	
	public Text EventDescriptionTxt;

	public Text TimeUpperTxt;

	public Text CurrentTimeTxt;

	public Text LeftButtonTxt;
	
	public Slider ProgressSlider;
	
	public Button LaunchBtn;
	
	public float SpinTime;
	
	/// <summary>
	/// Slot pools reused across refreshes; the reward pool starts with DefaultRewardSlot and the
	/// ranking pool grows with clones of PlayerSlot.
	/// </summary>
	private List<PVEEventRankingSlot> _rankingSlots = new List<PVEEventRankingSlot>();
	
	private List<PVEEventRewardSlot> _rewardSlots = new List<PVEEventRewardSlot>();

	private PVEEventsManager _pveEventsManager;

	private PVEEventData _currentEvent;
	
	/// <summary>
	/// Event-started state recorded by the last UpdateEventView; Update compares it with the
	/// manager each frame to catch an event starting or ending while the panel is open.
	/// </summary>
	private bool _wasEventAvailable;
	
	private void Awake()
	{
		_pveEventsManager = GameDataManager.Instance.pveEventsManager;
		// DefaultRewardSlot is pool entry 0, so FillRewards reuses it before cloning any new slot.
		_rewardSlots.Add(DefaultRewardSlot);
	}
	
	public void Open()
	{
		TopBarController topBar = MegaManager.Instance.topBar;
		LocalizationManager localize = LocalizationManager.Instance;
		topBar.ShowSimpleInfo(localize.GetText("tid_pveevents"));
		
		// The back button works in two steps: the first press closes this panel and restores the
		// battle type title, then rebinds itself so the next press goes home.
		topBar.primeryBackButtonAction = delegate
		{
			EventPanelGO.SetActive(false);
			
			topBar.ShowSimpleInfo(localize.GetText("tid_battle_type"));

			topBar.primeryBackButtonAction = delegate
			{
				topBar.HideSimpleInfo();
				MainMenuController.Instance.HomePressed();
			};
			
		};
		
		EventPanelGO.SetActive(true);
		
		// UpdateEventView must run before FillRewards because it sets _currentEvent, whose Rewards
		// are read there.
		UpdateEventView();
		
		ToggleViews(true);
		
		GetRanking();
		
		FillRewards();
	}

	public void PreOpen()
	{
		EventPanelGO.SetActive(false);
	}
	
	public void GetRanking()
	{
		// Hide every result view and show a spinner until OnRankingReceived or OnRankingError
		// replaces it.
		ScrollContentRect.gameObject.SetActive(false);
		
		PlayerSlot.gameObject.SetActive(false);
		
		RankingErrorGO.SetActive(false);
		
		EmptyRankingGO.SetActive(false);
		
		SpinnerGO.SetActive(true);
		
		SpinnerGO.transform.localEulerAngles = Vector3.zero;
		
		// Rotate the spinner one full turn every SpinTime seconds, looping.
		LeanTween.rotateAround(SpinnerGO, Vector3.forward, -360, SpinTime).setLoopClamp();
		
		bool hasArmory = PlayerManager.Instance.player.GetBuildingByBuildingType(BuildingType.DEFENSE).currentLevel > 0;
		
		string url = "https://" + ConnectionManager.Instance.GetUrl(ConnectionManager.SERVICE.GAME);
		string endpoint = "/pve_event/ranking";
		
		// The init callback adds nothing to the request; the query carries only the common params,
		// and the reply arrives in OnRankingReceived.
		HTTPWrapper<EmptyStruct> connectionForm = new HTTPWrapper<EmptyStruct>(
			Constants.ServicesSignature,
			url,
			endpoint,
			"?" + ConnectionManager.Instance.GetCommonParams(),
			this.StartCoroutine,
			delegate(IFormWrapper form, EmptyStruct data)
		    {
		        
		    },
		    OnRankingReceived
		);
		connectionForm.Send(new EmptyStruct());
	}
	
	public void OnLeftButtonTouch()
	{
		// Flips between the ranking and rewards views; ToggleViews sets the button label to the
		// view not currently shown.
		ToggleViews(RankingViewGO.activeSelf == false);
	}

	public void OnLaunchEventButtonTouch()
	{
		// Launching needs the event's titan to be completed, keyed by its id as a string, and to
		// have armor left. Each failure plays the error sound and shows a popup naming the titan.
		if (!PlayerManager.Instance.player.completedTitans.ContainsKey(_currentEvent.TitanId.ToString()))
		{
			SoundManager.instance.playSound(Sounds.SID_ERROR, false);
			
			LocalizationManager loc = LocalizationManager.Instance;
			
			string titanName = GameDataManager.Instance.titanTypes[_currentEvent.TitanId].name;
			
			PopupManager.Instance.ShowAlertPopup(loc.GetText("tid_titanrequired_title"), string.Format(loc.GetText("tid_titanrequired_desc"), titanName), delegate
			{
				
			});
			
			return;
		}
		
		Titan titan = PlayerManager.Instance.player.titans[_currentEvent.TitanId.ToString()];
		
		if (titan.armor == 0)
		{
			SoundManager.instance.playSound(Sounds.SID_ERROR, false);

			LocalizationManager loc = LocalizationManager.Instance;
			
			string titanName = GameDataManager.Instance.titanTypes[_currentEvent.TitanId].name;
			
			PopupManager.Instance.ShowAlertPopup(loc.GetText("tid_titandestroyed_title"), string.Format(loc.GetText("tid_titandestroyed_desc"), titanName), delegate
			{
				
			});
			
			return;
		}

		SoundManager.instance.playSound(Sounds.SID_BUTTON_ATTACK, false);
			
		// The event and its single titan are handed to the battle scene through globals, then the
		// loading panel is shown and its callback loads BattleEditor.
		GlobalVariables.PveEvents.SelectedEvent = _currentEvent;
		GlobalVariables.SELECTED_TITANS = new []{titan};
		
		UILoadingPanelControl.SHOW_ON_LOAD = true;
		UILoadingPanelControl.DO_NOT_HIDE_ON_LOAD = true;
		
		UILoadingPanelControl.instance.callback = delegate
		{
			SoundManager.instance.CallBeforeLoadLevel();

			ConnectionManager.Instance.LoadLevelWithIndicator("BattleEditor");
		};
		
		UILoadingPanelControl.instance.showHide(true);
	}

	private void Update()
	{
		if (!EventPanelGO.activeSelf)
		{
			return;
		}
		
		// When the event starts or ends while the panel is open, this frame refreshes the header
		// and launch button instead of the timer.
		if (_pveEventsManager.HasEventStarted() != _wasEventAvailable)
		{
			UpdateEventView();
		}
		else
		{
			int remainingTime = (int) _pveEventsManager.GetRemainingTime();
			
			// Fill is 0.12 plus the elapsed share. With an event time of 1000 and 250 s left, that
			// is 0.12 + 0.75 = 0.87. Remaining time is truncated to whole seconds first.
			ProgressSlider.value = 0.12f + (1f - remainingTime / (float) _pveEventsManager.GetEventTime());
			
			CurrentTimeTxt.text = Utils.SecondsToDHMS(remainingTime);
		}
	}

	private void ToggleViews(bool showRanking)
	{
		RankingViewGO.SafeSetActive(showRanking);
		RewardsViewGO.SafeSetActive(!showRanking);
		// The label names the other view: kShowRewards while the ranking is visible.
		LeftButtonTxt.text = LocalizationManager.Instance.GetText(showRanking ? kShowRewards : kShowRanking);
	}
	
	private void UpdateEventView()
	{
		_currentEvent = _pveEventsManager.GetCurrentEventData();
	
		// Launch is enabled only once the event has started; the same assignment records the state
		// Update watches.
		LaunchBtn.interactable = _wasEventAvailable = _pveEventsManager.HasEventStarted();

		LocalizationManager loc = LocalizationManager.Instance;
		if (_wasEventAvailable)
		{
			string titanName = GameDataManager.Instance.titanTypes[_currentEvent.TitanId].name;
			
			EventNameTxt.text = loc.GetText(string.Format(kEventNameFormat, _currentEvent.EventId));
			
			EventDescriptionTxt.text = string.Format(loc.GetText(kEventDesc), titanName);
			
			TimeUpperTxt.text = loc.GetText(kEventAvailableTime);
		}
		else
		{
			// Between events, the header shows the previous event's name and titan along with the
			// time to the next one.
			PVEEventData prevEvent = _pveEventsManager.GetPreviousEventData();
			
			string titanName = GameDataManager.Instance.titanTypes[prevEvent.TitanId].name;
			
			EventNameTxt.text = loc.GetText(string.Format(kEventNameFormat, prevEvent.EventId));
			
			EventDescriptionTxt.text = string.Format(loc.GetText(kEventDesc), titanName);

			TimeUpperTxt.text = loc.GetText(kTimeToNextEvent);
		}
	}
	
	private void OnRankingReceived(string error, string text, EmptyStruct data)
	{
		// The spinner is hidden on every outcome; its rotation tween is cancelled on success.
		SpinnerGO.SetActive(false);
		
		if (!String.IsNullOrEmpty(error))
		{
			OnRankingError();
			return;
		}
		
		JSONClass response = JSON.Parse(text).AsObject;
		
		// Anything other than a parsed object with status "success" is handled as an error.
		if (response != null && response["status"].Value == "success")
		{
			LeanTween.cancel(SpinnerGO);
			
			FillRankingScroll(response["data"].AsObject);
		}
		else
		{
			OnRankingError();
		}
	}
	
	private void OnRankingError()
	{
		SpinnerGO.SetActive(false);
		
		RankingErrorGO.SetActive(true);
	}
	
	private void FillRewards()
	{
		// New reward slots are parented under the same container as the default slot.
		Transform scrollContent = DefaultRewardSlot.transform.parent;
		
		int i = 0;
		// max is the pool size before this fill, so slots added in the loop are not hidden by the
		// tail loop. A pool of 3 with 1 reward reuses slot 0 and hides slots 1 and 2; a pool of 1
		// with 3 rewards clones two more.
		int max = _rewardSlots.Count;
		foreach (KeyValuePair<int, JSONClass> reward in _currentEvent.Rewards)
		{
			PVEEventRewardSlot slot = null;
			
			if (max > i)
			{
				slot = _rewardSlots[i];
			}
			else
			{
				slot = Instantiate(DefaultRewardSlot);
				_rewardSlots.Add(slot);
				
				Transform slotTransform = slot.transform;
				
				slotTransform.SetParent(scrollContent, false);
				slotTransform.localScale = Vector3.one;
			}
			
			slot.gameObject.SafeSetActive();
			slot.Init(reward.Key, reward.Value);
			
			++i;
		}
		
		for (; i < max; ++i)
		{
			_rewardSlots[i].gameObject.SafeSetActive(false);
		}
	}

	private void FillRankingScroll(JSONClass json)
	{
		ScrollContentRect.gameObject.SetActive(true);
		
		Player player = PlayerManager.Instance.player;
		
		// The points are stored on the Player. A negative position or negative points means the
		// player has no rank, and their slot stays hidden.
		int position = json["position"].AsInt;
		player.PveEventPoints = json["points"].AsInt;
		
		bool hasPlayerRank = position >= 0 && player.PveEventPoints >= 0;
		
		PlayerSlot.gameObject.SetActive(hasPlayerRank);
		if (hasPlayerRank)
		{
			PlayerSlot.Init(
				int.Parse(ConnectionManager.userID),
				player.allianceData.icon,
				position,
				PlayerManager.Instance.GetPlayerName(),
				(uint)player.totalPower,
				player.PveEventPoints
			);
		}
		
		JSONArray leaderboard = json["leaderboard"].AsArray;
		
		int total = leaderboard.Count;
		
		// The empty-ranking message appears only when the leaderboard is empty while an event is
		// running.
		EmptyRankingGO.SetActive(total == 0 && _wasEventAvailable);
		
		int i = 0;
		int max = _rankingSlots.Count;
		for (; i < total; ++i)
		{
			PVEEventRankingSlot slot = null;
			
			if (max > i)
			{
				slot = _rankingSlots[i];
			}
			else
			{
				// Extra entries are clones of PlayerSlot parented into the scroll content; each is
				// initialised with its leaderboard object and zero-based index.
				slot = Instantiate(PlayerSlot);
				_rankingSlots.Add(slot);
				
				Transform slotTransform = slot.transform;
				
				slotTransform.SetParent(ScrollContentRect, false);
				slotTransform.localScale = Vector3.one;
			}
			
			slot.gameObject.SafeSetActive();
			slot.Init(leaderboard[i].AsObject, i);
		}
		
		// Pooled slots beyond the leaderboard length are hidden.
		for (; i < max; ++i)
		{
			_rankingSlots[i].gameObject.SafeSetActive(false);
		}
	}
}
