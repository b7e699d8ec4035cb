using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using NativeToolbox;

public class MainMenuController : MonoBehaviour
{
	public GameObject MapButtonGlowGO;
	public RectTransform mainPanel;
	public BuildingButton[] buildingButtons;
	public bool initialized = false;

	public OfferBar offerBar;
	public TimeBoxBar timeBoxBar;
	public VideoAdsBar videoAdsBar;
	public BoosterTimer boosterTimer;
	public GameObjectHolder videoAdsPopup;
	private VideoAdsPopup _videoAdsPopup;

	public Canvas renderCanvas;

	public GameObjectHolder backPanelPrefab;
	public GameObjectHolder forgePrefab;
	public GameObjectHolder battlePanelPrefab;
	public GameObjectHolder rankingPanelRef;

	public FactionsBuildingButton factionButton;

	public GameObjectHolder marketPrefab;

	//References
	private NewForgeController _forgeController;
	private GameObject _battlePanel;
	private MarketController _marketController;
	private Image _backPanel;

	//controller internal control
	static MainMenuController _instance;
	public GameObject rootAttacksBadge;
	public Text attacksBadgeText;
	public GameObject loadingPanel;
	public bool rewardsForgeShowed;

	public GameObjectHolder timeBoxControllerRef;
	public GameObjectHolder optionsControllerRef;

	public bool IsOptionsActive { get; private set; }
	public bool IsRankingActive { get; private set; }

	public FactionsBuildingButton factionsBuildingButton;

	const float backAlpha = 1f;

	public bool dontShowParticles;
	public bool hiddenParticles;

	public PVPManager PVPManager { get; private set; }
	public PVEEventPanel EventManager { get; private set; }
	
	public static MainMenuController Instance
	{
		get
		{
			return _instance;
		}
	}

	void OnDestroy()
	{
		mainPanel = null;
		loadingPanel = null;
		renderCanvas = null;
		factionButton = null;
		_marketController = null;

		PVPManager = null;
		EventManager = null;
		_forgeController = null;
		_battlePanel = null;
		offerBar = null;
		timeBoxBar = null;
		videoAdsBar = null;
		videoAdsPopup = null;
		boosterTimer = null;

		CleanUpUtils.CleanUp(ref _backPanel);
		CleanUpUtils.CleanUp(ref buildingButtons);
		factionsBuildingButton = null;

		DestroyTimeBox();
		DestroyOptions();
		DestroyRankingPanel();

		if(_instance == this)
		{
			_instance = null;
		}
	}

	void Awake()
	{
		_instance = this;
	}

	public static bool fromLogin = true;

	void Start()
	{
		var interrupted = false;

		Time.timeScale = 1;
		GlobalVariables.Defense.GO_TO_ALLIANCES = GlobalVariables.PvP.ALLIANCE_WAR_BATTLE = false;

		TutorialManager.instance.checkPointsManager.CheckCheckPoint(false);

		Init();		
		MainMenuStaticVariables.inMainMenu = true;

		var showParticles = true;

		if(GlobalVariables.SHOW_UPDATE_GAME)
		{
			GlobalVariables.SHOW_UPDATE_GAME = false;

			var locMan = LocalizationManager.Instance;
			PopupManager.Instance.ShowPopupChoice(locMan.GetText(LocalizationConstants.TID_UPDATEAVAILABLE_TITLE),
			                                      locMan.GetText(LocalizationConstants.TID_UPDATEAVAILABLE_DESC),
			                                      locMan.GetText(LocalizationConstants.TID_UPDATEAVAILABLE_YES),
			                                      locMan.GetText(LocalizationConstants.TID_UPDATEAVAILABLE_NO),
			                                      delegate (bool b) {
													if(b)
													{
														ConnectionManager.Instance.GoToStore();
													}
													});

			interrupted = true;
		}
		else if(GlobalVariables.PvP.EXIT_TARGET == PvPExitTarget.PVP_PANEL)
		{
			GlobalVariables.PvP.EXIT_TARGET = PvPExitTarget.NULL;
			GoToPVP();
			showParticles = false;
			MegaManager.Instance.currentPlayerBuilding = null;

			interrupted = true;
		}
		else if(GlobalVariables.PvP.EXIT_TARGET == PvPExitTarget.RANKINGS)
		{
			GlobalVariables.PvP.EXIT_TARGET = PvPExitTarget.NULL;
			GoToRankings();
			showParticles = false;
			MegaManager.Instance.currentPlayerBuilding = null;

			interrupted = true;
		}
		else if(GlobalVariables.PvP.EXIT_TARGET == PvPExitTarget.NULL)
		{
			if(GlobalVariables.Map.GO_TO_ACADEMY)
			{
				GlobalVariables.Map.GO_TO_ACADEMY = false;
				OpenBuilding(BuildingType.ACADEMY);
				showParticles = false;

				interrupted = true;
			}
			else if(GlobalVariables.Map.GO_TO_HANGAR)
			{
				HangarController.DELAY_SHOW = true;
				OpenBuilding(BuildingType.HANGAR);
				GlobalVariables.Map.GO_TO_HANGAR = false;
				showParticles = false;

				interrupted = true;
			}
			else if(GlobalVariables.PveEvents.GoToPveEvents)
			{
				interrupted = true;

				showParticles = false;
				GlobalVariables.PveEvents.Reset();
				BattlePressed();
				GoToEventsPressed();
			}
			else
			{
				showParticles = true;
				StartCoroutine(ShowParticles(0.35f));

				MegaManager.Instance.currentPlayerBuilding = null;
			}
		}

		if(showParticles)
		{
			if(TutorialManager.instance.activeBattleTutorial == BattleTutorialsManager.NONE)
			{
				ChatManager.Instance.Show();
			}
			else
			{
				ChatManager.Instance.Hide();
			}
		}
		

		MegaManager.Instance.topBar.UpdateTrophies(showParticles);

		var tutMan = TutorialManager.instance;
		var player = PlayerManager.Instance.player;
		var tuts = player.contextTutorials;
		if(!PopupManager.Instance.IsLevelUpRewardsPopupActive && 
		   tutMan.activeBattleTutorial == BattleTutorialsManager.NONE)
		{
			if(!tuts.Contains(ContextTutorials.ACADEMY.ToString().ToLower()))
			{
				tutMan.StartContextTutorial(ContextTutorials.GO_TO_ACADEMY);
				interrupted = true;
			}
			else if(!tuts.Contains(ContextTutorials.FUSER.ToString().ToLower()) && player.canFuse)
			{
				TutorialManager.instance.StartContextTutorial(ContextTutorials.FUSER);
				interrupted = true;
			}
			else if(!tuts.Contains(ContextTutorials.DEFENSE.ToString().ToLower()) &&
				    (player.GetBuildingByBuildingType(BuildingType.DEFENSE).currentLevel > 0) &&
				    ((!GlobalVariables.PvP.HAS_WON_LAST_BATTLE) ||
				    GlobalVariables.PvP.HAS_LOST_ANY_ATTACK))
			{
				PlayerPrefs.SetInt(ContextTutorials.DEFENSE.ToString(), TutorialManager.instance.sessionNumber);
				TutorialManager.instance.StartContextTutorial(ContextTutorials.GO_TO_DEFENSE);
				RefreshBars();
				interrupted = true;
			}
			else if(tuts.Contains(ContextTutorials.DEFENSE.ToString().ToLower()) &&
			        !tuts.Contains(ContextTutorials.ALLIANCES_MAIN.ToString().ToLower()) &&
			        player.GetBuildingByBuildingType(BuildingType.ALLIANCE).currentLevel > 0)
			{
				if(PlayerPrefs.GetInt(ContextTutorials.DEFENSE.ToString()) < TutorialManager.instance.sessionNumber)
				{
					TutorialManager.instance.StartContextTutorial(ContextTutorials.ALLIANCES_MAIN);
					RefreshBars();
					interrupted = true;
				}
			}
		}

		if(!TutorialManager.instance.active && 
		   TutorialManager.instance.activeContextTutorial == ContextTutorials.COUNT)
		{
			if(MainMenuStaticVariables.SHOW_DEFENSE_UNLOCKED_POPUP)
			{
				MainMenuStaticVariables.SHOW_DEFENSE_UNLOCKED_POPUP = false;
				PopupManager.Instance.ShowPopupUnlocked("tid_title_unlocked", "tid_unlocked_defense_description");
				interrupted = true;
			}

			if(MainMenuStaticVariables.SHOW_FACTIONS_UNLOCKED_POPUP)
			{
				MainMenuStaticVariables.SHOW_FACTIONS_UNLOCKED_POPUP = false;
				PopupManager.Instance.ShowPopupUnlocked("tid_title_unlocked_factions", "tid_unlocked_factions_description");
				interrupted = true;
			}

			if(!ConnectionManager.Instance.crashedLastTime)
			{
				if(Utils.CheckStoredPVP())
				{
					PopupManager.Instance.ShowAlertPopup(LocalizationManager.Instance.GetText(LocalizationConstants.TID_PVP_DISCONNECTED_TITLE), 
					                                     LocalizationManager.Instance.GetText(LocalizationConstants.TID_PVP_DISCONNECTED_DESC),
					                                     GoalsManager.instance.InitNextGoalsPopup,
					                                     true,
					                                     false);
					interrupted = true;
				}
				else
				{
					GoalsManager.instance.InitNextGoalsPopup();
				}
			}
			else
			{
				Utils.CleanStorePVP();
				GoalsManager.instance.InitNextGoalsPopup();
			}
		}
		
		if(PlayerManager.Instance.player.GetBuildingByBuildingType(BuildingType.DEFENSE).currentLevel > 0 &&
		   !PlayerPrefs.HasKey("activateSent"))
		{
			PlayerPrefs.SetInt("activateSent", 1);
		}

		CheckLevelConsitancy();
		RefreshBars();

		if(TutorialManager.instance.activeContextTutorial == ContextTutorials.COUNT &&
		   TutorialManager.instance.activeBattleTutorial == BattleTutorialsManager.NONE &&
		   !string.IsNullOrEmpty(GlobalVariables.Map.MESSAGE_TO_SHOW))
		{
			PopupManager.Instance.ShowAllianceStateMessage(GlobalVariables.Map.MESSAGE_TO_SHOW, null, false);
			interrupted = true;
		}

		if(fromLogin &&
		   !interrupted &&
		   TutorialManager.instance.activeContextTutorial == ContextTutorials.COUNT &&
		   TutorialManager.instance.activeBattleTutorial == BattleTutorialsManager.NONE)
		{
			GoalsManager.instance.ShowGoals();
		}

		fromLogin = false;
	}

	public void CollectUranium()
	{
		if(PlayerManager.Instance.player.CanGatherUranium())
		{
			var uBuilding = PlayerManager.Instance.GetBuildingByBuldingType(BuildingType.EXTRACTOR_U);
			var uMine = (IExtractorBuilding)uBuilding;
			var gatheredUranium = uMine.gathered();
			if(gatheredUranium <= 0)
			{
				return;
			}

			var reason = string.Concat("extractor_u_", uBuilding.currentLevel);
			SoundManager.instance.PlayClick(ButtonClicks.NORMAL);

			PlayerManager.Instance.player.AddResources(0, gatheredUranium, 0, false, reason, "extractor", false);
			MegaManager.Instance.UpdateTopBar();

			uMine.resetGathered();

			CommandManager.Instance.SendExtractorsCollectCommand("u", true);

			PlayerManager.Instance.player.goals.UraniumCollected(gatheredUranium);

			PlayerManager.Instance.player.SaveData();
		}
	}

	public void CollectTitanium()
	{
		if(PlayerManager.Instance.player.CanGatherTitanium())
		{
			var tBuilding = PlayerManager.Instance.GetBuildingByBuldingType(BuildingType.EXTRACTOR_T);
			var tMine = (IExtractorBuilding)tBuilding;
			var gatheredTitanium = tMine.gathered();
			if(gatheredTitanium <= 0)
			{
				return;
			}

			var reason = string.Concat("extractor_t_", tBuilding.currentLevel);
			SoundManager.instance.PlayClick(ButtonClicks.NORMAL);

			PlayerManager.Instance.player.AddResources(gatheredTitanium, 0, 0, false, reason, "extractor", false);
			MegaManager.Instance.UpdateTopBar();

			tMine.resetGathered();

			CommandManager.Instance.SendExtractorsCollectCommand("t", true);

			PlayerManager.Instance.player.goals.TitaniumCollected(gatheredTitanium);

			PlayerManager.Instance.player.SaveData();
		}
	}

	public void OnMainBaseTouch()
	{
		GoalsManager.instance.GoToGoalsPressed();
	}
	
	private void CollectResources(BuildingType bType, string addResourcesReason, string resourceStr)
	{
		SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
		
		var uBuilding = PlayerManager.Instance.GetBuildingByBuldingType(BuildingType.EXTRACTOR_U);
		var uMine = (IExtractorBuilding)uBuilding;
		PlayerManager.Instance.player.AddResources(uMine.gathered(), 0, 0, false, addResourcesReason + uBuilding.currentLevel, "extractor", false);
		MegaManager.Instance.UpdateTopBar();
		uMine.resetGathered();
		CommandManager.Instance.SendExtractorsCollectCommand(resourceStr, true);
		PlayerManager.Instance.player.goals.TitaniumCollected(uMine.gathered());
		
		PlayerManager.Instance.player.SaveData();
	}
	
	public void CheckLevelConsitancy()
	{
		var tutMan = TutorialManager.instance;

		if(tutMan.active ||
		   tutMan.activeBattleTutorial != BattleTutorialsManager.NONE ||
		   tutMan.activeContextTutorial != ContextTutorials.COUNT)
		{
			return;
		}

		var currentLevel = PlayerManager.Instance.player.Level;
		var serverLevel = PlayerManager.Instance.player.levelServerSide;
		
		if(serverLevel <= 0)
		{
			serverLevel = 1;
		}
		
		if(currentLevel > serverLevel)
		{
			PopupManager.Instance.ShowLevelUpReward(currentLevel, currentLevel - serverLevel, UpdateLevels);
		}
	}
	
	private void UpdateLevels()
	{
		PlayerManager.Instance.player.levelServerSide = PlayerManager.Instance.player.Level;
	}

	public void Init()
	{
		Input.multiTouchEnabled = false;
		MegaManager.Instance.topBar.HideLeftInfo();
		MegaManager.Instance.topBar.ShowResources();
		MegaManager.Instance.topBar.ShowPlayerInfo(true);
		MegaManager.Instance.UpdateTopBar();
		InitBuildingButtons();
		RefreshBars();

		SSonic.Instance.Init();
	}

	public void InitBuildingButtons()
	{
		var newBadges = 0;
		foreach(var bbuildingButtons in buildingButtons)
		{
			if(bbuildingButtons != null)
			{
				bbuildingButtons.Init();

				var badgeButton = bbuildingButtons as BuildingBadgeButton;
				if(badgeButton != null)
				{
					newBadges += badgeButton.BadgeNumber;
				}
			}
		}

		MapButtonGlowGO.SetActive(newBadges == 0);
	}

	public RectTransform GetAssemblerPanel()
	{
		var hangarControllers = GetComponentsInChildren<HangarController>(true);
		var hangarController = hangarControllers != null && hangarControllers.Length > 0 ? hangarControllers[0] : null;
		if(hangarController == null)
		{
			return null;
		}
		else
		{
			return hangarController.GetComponentsInChildren<NewAssemblerController>(true)[0].GetComponent<RectTransform>();
		}
	}

	public void OpenBuilding(BuildingType buildingType, bool instant = false)
	{
		for(var i = 0; i < buildingButtons.Length; i++)
		{
			var bb = buildingButtons[i];
			if(bb != null && bb.Type == buildingType)
			{
				BuildingButtonClicked(buildingType, bb.GetPanel(renderCanvas.transform, true), instant);
				return;
			}
		}
	}

	public void OpenForge()
	{
		if(Input.touchCount > 1)
		{
			return;
		}

		var player = PlayerManager.Instance.player;
		var forge = player.forge;
		if(forge.currentLevel == 0)
		{
			SoundManager.instance.PlayClick(ButtonClicks.ERROR);

			var locMan = LocalizationManager.Instance;
			PopupManager.Instance.ShowAlertPopup(locMan.GetText(LocalizationConstants.TID_INFO_BUILDING_CLOSED),
			                                     locMan.GetText(LocalizationConstants.TID_INFO_REQUIREMENT_FORGE),
			                                     null, true, false);

			return;
		}

		MainMenuStaticVariables.inMainMenu = false;
		HideParticles();
		MegaManager.Instance.topBar.HidePlayerInfo();
		
		SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
		_forgeController = GenericSingleton<CachingLoader>.Instance.Load(forgePrefab, false, true, false, null).GetComponent<NewForgeController>();
		_forgeController.Init();
		_forgeController.transform.SetParent(renderCanvas.transform, false);
	}

	public void CloseForge()
	{
		MainMenuStaticVariables.inMainMenu = true;
		StartCoroutine(ShowParticles(0.1f));
		MegaManager.Instance.topBar.HideSimpleInfo();
		MegaManager.Instance.topBar.HideBuildingInfo();
		MegaManager.Instance.topBar.ShowPlayerInfo(true);
		_forgeController = null;
		GenericSingleton<CachingLoader>.Instance.Destroy(forgePrefab, true, false);
		RefreshBars();
	}

	public void BuildingButtonClicked(BuildingType buildingType, RectTransform buildingPanel, bool instant = false)
	{
		MainMenuStaticVariables.inMainMenu = false;

		MegaManager.Instance.callerPanel = buildingPanel.GetComponent<MenuPanelController>();

		var back = GenericSingleton<CachingLoader>.Instance.Load(backPanelPrefab, false, true, false, null);
		back.transform.SetParent(renderCanvas.transform, false);
		back.transform.SetAsLastSibling();
		_backPanel = back.GetComponentsInChildren<Image>(true)[0];
		back = null;

		buildingPanel.SetAsLastSibling();
		if(!instant)
		{
			_backPanel.GetComponent<CanvasGroup>().alpha = 0;
			_backPanel.gameObject.SetActive(true);
			StartCoroutine(_backPanel.GetComponent<CanvasGroupFader>().StartFade(backAlpha, 0, 6, 0.1f, null));
		}
		else
		{
			_backPanel.GetComponent<CanvasGroup>().alpha = backAlpha;
			_backPanel.gameObject.SetActive(true);
		}

		var bData = GameDataManager.Instance.GetBuildingByType(buildingType);
		MegaManager.Instance.currentPlayerBuilding = PlayerManager.Instance.GetBuildingByBuldingType(buildingType);
		MegaManager.Instance.topBar.SetBuildingInfo(bData, MegaManager.Instance.currentPlayerBuilding);

		buildingPanel.SetParent(renderCanvas.transform, false);
		mainPanel.localScale = Vector3.one;
		buildingPanel.localScale = Vector3.one;
		buildingPanel.gameObject.SetActive(true);

		if(buildingPanel.GetComponent<MenuPanelController>())
		{
			buildingPanel.GetComponent<MenuPanelController>().Init();
		}
		
		MegaManager.Instance.callerPanel.initialized = true;

		if(!instant)
		{
			var mainfader = mainPanel.GetComponent<CanvasGroupFader>();
			StartCoroutine(mainfader.StartFade(0, 1, 6, 0, null));
			LeanTween.scale(mainPanel, new Vector3(1.35f, 1.35f, 1.35f), 10f / 60).setEase(LeanTweenType.linear).setOnComplete(delegate(){
				MoveOutMain(mainPanel);
			});

		}
		else
		{
			var group = mainPanel.GetComponent<CanvasGroup>();
			group.alpha = 0;
			MoveOutMain(mainPanel);
		}
		
		buildingPanel.gameObject.SetActive(true);
		
		buildingPanel.anchoredPosition3D = Vector3.zero;
		buildingPanel.localScale = new Vector3(.65f, .65f, .65f);

		if(!instant)
		{
			var fader = buildingPanel.GetComponent<CanvasGroupFader>();
			LeanTween.scale(buildingPanel, new Vector3(1, 1, 1), 10f / 60).setEase(LeanTweenType.linear).setDelay(0.1f).setOnComplete(SetSize).setOnCompleteParam(buildingPanel);
			StartCoroutine(fader.StartFade(1, 0, 6, 0.1f, null));
		}
		else
		{
			buildingPanel.localScale = Vector3.one;
			SetSize(buildingPanel);
			var group = buildingPanel.GetComponent<CanvasGroup>();
			group.alpha = 1;
		}

		HideParticles();
		initialized = true;
		ChatManager.Instance.Hide();
	}

	internal void StartShowParticles()
	{
		StartCoroutine(ShowParticles(0.1f));
	}

	void SetSize(object buildingPanel)
	{
		var t = (RectTransform)buildingPanel;
		t.anchoredPosition3D = Vector3.zero;
	}

	public IEnumerator ShowParticles(float delay)
	{
		if(dontShowParticles)
		{
			dontShowParticles = false;
			yield break;
		}

		yield return new WaitForSeconds(delay);

		if(MainMenuStaticVariables.inMainMenu)
		{
			hiddenParticles = false;
			Camera.main.cullingMask |= 1 << LayerMask.NameToLayer("MainMenuParticles");
			factionButton.ShowFlag();
		}
		yield return null;
	}
	
	public void HideParticles()
	{
		hiddenParticles = true;
		factionButton.HideFlag();
		Camera.main.cullingMask &= ~(1 << LayerMask.NameToLayer("MainMenuParticles"));
	}

	public void FromMenuToMenu(BuildingType buildingType, RectTransform buildingPanel, RectTransform oldPanel)
	{
		oldPanel.GetComponent<MenuPanelController>().OnExit();

		float speed = 6;
		float delay = 0.1f;
		float scale = 0.35f;
		MegaManager.Instance.callerPanel = buildingPanel.GetComponent<MenuPanelController>();

		var bData = GameDataManager.Instance.GetBuildingByType(buildingType);
		MegaManager.Instance.currentPlayerBuilding = PlayerManager.Instance.GetBuildingByBuldingType(buildingType);
		MegaManager.Instance.topBar.SetBuildingInfo(bData, MegaManager.Instance.currentPlayerBuilding);

		buildingPanel.localScale = Vector3.one;

		if(buildingPanel.GetComponent<MenuPanelController>())
		{
			buildingPanel.GetComponent<MenuPanelController>().Init();
		}

		MegaManager.Instance.callerPanel.initialized = true;



		var oldFader = oldPanel.GetComponent<CanvasGroupFader>();
		StartCoroutine(oldFader.StartFade(0, 1, speed, 0, null));

		oldPanel.localScale = Vector3.one;
		LeanTween.scale(oldPanel, new Vector3(1 + scale, 1 + scale, 1 + scale), (1f / speed)).setEase(LeanTweenType.linear).setOnComplete(delegate(){
			MoveOut(oldPanel);
		});

		buildingPanel.gameObject.SetActive(true);

		buildingPanel.localPosition = Vector3.zero;
		buildingPanel.localScale = new Vector3(1 - scale, 1 - scale, 1 - scale);

		LeanTween.scale(buildingPanel, new Vector3(1, 1, 1), (1f / speed)).setEase(LeanTweenType.linear).setDelay(delay);


		initialized = true;
	}

	public void HomePressed()
	{
		PopupManager.Instance.CheckCurrentPopup();
		SoundManager.instance.PlayClick(ButtonClicks.BACK);

		if(MegaManager.Instance.callerPanel != null)
		{
			if(MegaManager.Instance.callerPanel.HomePressed())
			{
				MegaManager.Instance.topBar.DeactivateBuildingInfo();
			}
		}

		// - SEND NICE REVIEWS
		if(PlayerPrefs.HasKey("ShowedRatePopupTrigger") &&
		   !PlayerPrefs.HasKey("ShowedRatePopup") && 
		   TutorialManager.instance.activeBattleTutorial == BattleTutorialsManager.NONE &&
		   TutorialManager.instance.activeContextTutorial == ContextTutorials.COUNT)
		{
			PlayerPrefs.SetString("ShowedRatePopup", "1");
			PlayerPrefs.DeleteKey("ShowedRatePopupTrigger");
			PopupManager.Instance.ShowRatePopup();
		}

		if(_battlePanel != null && _battlePanel.activeSelf)
		{
			BattleClosePressed();
		}

		if(_forgeController != null)
		{
			_forgeController.HomePressed();
		}
		else if(_marketController != null)
		{
			_marketController.ClosePressed();
		}
	}

	public void MoveOutMain(RectTransform panel)
	{
		panel.anchoredPosition = Vector2.one * 5000;
		if(panel.GetComponent<MenuPanelController>() != null)
		{
			panel.GetComponent<MenuPanelController>().Unload3D();
		}
	}

	public void MoveOut(RectTransform panel)
	{
		if(panel.GetComponent<MenuPanelController>() != null)
		{
			panel.GetComponent<MenuPanelController>().Unload3D();
		}

		panel.gameObject.SetActive(false);
	}

	public void Init3D(RectTransform panel)
	{
		panel.GetComponent<MenuPanelController>().Init3D();
	}

	public void DeactivateBackPanel()
	{
		_backPanel = null;
		GenericSingleton<CachingLoader>.Instance.Destroy(backPanelPrefab, true, false);
	}

	//For standard controllers
	public void ReturnToMainMenu(RectTransform panel)
	{
		var mainfader = mainPanel.GetComponent<CanvasGroupFader>();
		StartCoroutine(mainfader.StartFade(1, 0, 6, 0.1f, null));

		if(_backPanel != null)
		{
			StartCoroutine(_backPanel.GetComponent<CanvasGroupFader>().StartFade(0, backAlpha, 6, 0.1f, DeactivateBackPanel));
		}

		mainPanel.localPosition = Vector3.zero;
		mainPanel.localScale = new Vector3(1.35f, 1.35f, 1.35f);

		var hash = new Hashtable();
		hash.Add("scale", new Vector3(1, 1, 1));
		hash.Add("speed", 6f);
		hash.Add("delay", 0.1f);
		hash.Add("easetype", iTween.EaseType.linear);
		iTween.ScaleTo(mainPanel.gameObject, hash);
		
		panel.anchoredPosition3D = Vector3.zero;
		panel.localScale = Vector3.one;

		var hash2 = new Hashtable();
		hash2.Add("scale", new Vector3(.65f, .65f, .65f));
		hash2.Add("speed", 6f);
		hash2.Add("easetype", iTween.EaseType.linear);
		hash2.Add("oncomplete", "MoveOut");
		hash2.Add("oncompletetarget", this.gameObject);
		hash2.Add("oncompleteparams", panel);
		iTween.ScaleTo(panel.gameObject, hash2);

		MainMenuStaticVariables.inMainMenu = true;
		StartCoroutine(ShowParticles(0.2f));
		RefreshBars();

		//Resetting variables
		MegaManager.Instance.currentPlayerBuilding = null;
		MegaManager.Instance.topBar.currentBuilding = null;
		MegaManager.Instance.callerPanel = null;

		if(TutorialManager.instance.active)
		{
			MegaManager.Instance.topBar.DeactivateBuildingInfo();
		}

		SoundManager.instance.PlayClick(ButtonClicks.BACK);

		if(TutorialManager.instance.activeBattleTutorial == BattleTutorialsManager.NONE)
		{
			ChatManager.Instance.Show();
		}
		else
		{
			ChatManager.Instance.Hide();
		}

		MegaManager.Instance.topBar.HideLeftInfo();
		MegaManager.Instance.topBar.ShowPlayerInfo(true);

		//Release Panels

		for(int i = 0, count = buildingButtons.Length; i < count; i++)
		{
			var bb = buildingButtons[i];
			if(bb != null && bb.GetPanel(null, false) == panel)
			{
				bb.ReleasePanel();
			}
		}

		var era = TutorialManager.instance;
		if(era.activeBattleTutorial == BattleTutorialsManager.NONE)
		{
			if(!PlayerManager.Instance.player.contextTutorials.Contains(ContextTutorials.ACADEMY.ToString().ToLower()) &&
			   string.IsNullOrEmpty(GlobalVariables.Map.OPEN_ACADEMY_WITH_PILOT))
			{
				era.StartContextTutorial(ContextTutorials.GO_TO_ACADEMY);
			}
		}
	}

	public void FromForgeToAssembler()
	{
	}

	public void FromAssemblerToForge()
	{
	}
	
	public void LoadDefenseEditor()
	{
		UILoadingPanelControl.instance.callback = onCompletedLoadingDefenseScreen;
		UILoadingPanelControl.instance.showHide(true);
	}

	void onCompletedLoadingDefenseScreen()
	{
		UILoadingPanelControl.SHOW_ON_LOAD = true;
		Time.timeScale = 1;
		UILoadingPanelControl.instance.callback = goToEditorScene;
		UILoadingPanelControl.instance.showHide(true);
	}

	public void goToEditorScene()
	{
		SceneLoaderHelper.LoadScene("DefenseEditorAndroid");
		Handheld.StartActivityIndicator();
	}

	public void LoadBattleFromTutorialEnd()
	{
		TutorialManager.instance.active = false;
		HideParticles();
		
		foreach(Titan t in PlayerManager.Instance.player.titans.Values)
		{
			GlobalVariables.SELECTED_TITANS = new Titan[1]{t};
			
			break;
		}
		
		UIAndCreationControl.CURRENT_LOADED_LEVEL = "1";
		var nowMap = GameDataManager.Instance.singleMap[GlobalVariables.Map.PVE_MODE] as JSONClass;
		var currentLevelData = nowMap["1"].AsObject;
		var levelGeneratorData = GameDataManager.Instance.levelGeneratorData[GlobalVariables.Map.PVE_MODE][1];
		GlobalVariables.ruinLevelGenerationData = levelGeneratorData;
		TutorialManager.instance.runPvEStartCommand = true;
		AnalyticsManager.Instance.BattleStart(1, GlobalVariables.SELECTED_TITANS, GlobalVariables.ruinLevelGenerationData.maxTitans);		
		
		CameraManager.Instance.mainUICamera.clearFlags = CameraClearFlags.Depth;
		
		UILoadingPanelControl.SHOW_ON_LOAD = true;
		
		UILoadingPanelControl.instance.callback = goToBattle;
		UILoadingPanelControl.instance.showHide(true);
	}

	public void LoadBattle()
	{
		HideParticles();
		CameraManager.Instance.mainUICamera.clearFlags = CameraClearFlags.Depth;
		if(TutorialManager.instance.active)
		{
			TutorialManager.instance.GoToLoginThenToMapRadar();
		}
		else
		{
			MainMenuStaticVariables.inMainMenu = false;
			UILoadingPanelControl.SHOW_ON_LOAD = true;
			UILoadingPanelControl.instance.callback = goToMap;
			UILoadingPanelControl.instance.showHide(true);
			MegaManager.Instance.topBar.currentBuilding = null;
			MegaManager.Instance.topBar.currenetPlayerBuilding = null;
		}
	}
	
	void goToMap()
	{
		MainMenuStaticVariables.inMainMenu = false;
		CameraManager.Instance.mainUICamera.clearFlags = CameraClearFlags.Depth;
		ConnectionManager.Instance.LoadLevelWithIndicator("RadarScene");
	}
	
	void goToBattle()
	{
		MainMenuStaticVariables.inMainMenu = false;
		CameraManager.Instance.mainUICamera.clearFlags = CameraClearFlags.Depth;
		ConnectionManager.Instance.LoadLevelWithIndicator("BattleEditor");
	}

	public void RefreshBars()
	{
		InitBuildingButtons();

		var validOffer = PlayerManager.Instance.player.GetCurrentOffer();
		if(validOffer != null)
		{
			var showBar = TutorialManager.instance.activeBattleTutorial == BattleTutorialsManager.NONE;
			offerBar.gameObject.SetActive(showBar);

			if(showBar)
			{
				var offerType = (OfferTypes)validOffer[0];
				var offerData = (JSONClass)validOffer[1];
				var offerTime = (int)validOffer[2];
				var offerRandomValue = (object)validOffer[3];
				var offerDataKey = (string)validOffer[4];
				offerBar.Init(offerType, offerDataKey, offerData, offerTime, offerRandomValue);
			}
		}
		else
		{
			offerBar.gameObject.SetActive(false);
		}

		var box = GameDataManager.Instance.GetCurrentTimeBox();
		if(box == null)
		{
			timeBoxBar.gameObject.SetActive(false);
		}
		else
		{
			var showBar = TutorialManager.instance.activeBattleTutorial == BattleTutorialsManager.NONE;
			timeBoxBar.gameObject.SetActive(showBar);

			if(showBar)
			{
				timeBoxBar.Init(box);
			}
		}

		videoAdsBar.gameObject.SetActive(PlayerManager.Instance.player.CanSeeAnAd("resources"));

		var db = PlayerManager.Instance.player.damageBoost;
		boosterTimer.gameObject.SetActive(db != null && db.end > Utils.GetTimestamp());
	}
	

	public void GoToRankings()
	{
		ShowRanking();
	}

	public void GoToPVP()
	{
		BattlePressed();
		GoToPVPPressed();
	}

	public void BattlePressed()
	{
		MegaManager.Instance.topBar.HidePlayerInfo();
		MainMenuStaticVariables.inMainMenu = false;

		if(TutorialManager.instance.active)
		{
			GoToMapPressed();
			return;
		}

		MegaManager.Instance.topBar.ShowSimpleInfo(LocalizationManager.Instance.GetText(LocalizationConstants.TID_BATTLE_TYPE));

		_battlePanel = GenericSingleton<CachingLoader>.Instance.Load(battlePanelPrefab, false, true, false, null);
		_battlePanel.GetComponent<BattlePanelController>().Init(GoToMapPressed, GoToPVPPressed, GoToEventsPressed);
		
		_battlePanel.transform.SetParent(mainPanel.transform, false);
		_battlePanel.SetActive(true);
		_battlePanel.GetComponent<BattleTypePanel>().Init();
		
		PVPManager = _battlePanel.GetComponent<PVPManager>();
		PVPManager.PreOpen();
		
		EventManager = _battlePanel.GetComponent<PVEEventPanel>();
		EventManager.PreOpen();
		
		HideParticles();
		SoundManager.instance.PlayClick(ButtonClicks.NORMAL);

		var player = PlayerManager.Instance.player;
		if(player.GetBuildingByBuildingType(BuildingType.DEFENSE).currentLevel > 0)
		{
			if(!player.contextTutorials.Contains(ContextTutorials.PVP.ToString().ToLower()))
			{
				TutorialManager.instance.StartContextTutorial(ContextTutorials.GO_TO_PVP);
			}
		}
	}

	public void GoToPVPPressed()
	{
		SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
		PVPManager.Open();
	}
	
	public void GoToEventsPressed()
	{
		SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
		
		EventManager.Open();
	}

	public void CreatetdPvPProfile(bool really)
	{
		if(really)
		{
			PVPManager.Open();
		}
	}

	public void GoToMapPressed()
	{
		SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
		LoadBattle();
	}
	
	public void BattleClosePressed()
	{
		StartCoroutine(ShowParticles(0.1f));

		PVPManager = null;
		EventManager = null;
		_battlePanel = null;
		MainMenuStaticVariables.inMainMenu = true;
		MegaManager.Instance.topBar.primeryBackButtonAction = null;
		
		GenericSingleton<CachingLoader>.Instance.Destroy(battlePanelPrefab, true, true);
		MegaManager.Instance.topBar.ShowPlayerInfo(true);
	}

	public void ShowRanking()
	{
		MainMenuStaticVariables.inMainMenu = false;
		HideParticles();

		HoldersHelper.LoadObjectAndGetComponent<RankingPanel>(rankingPanelRef, mainPanel, true).Init();
		IsRankingActive = true;
	}

	public void RankingClosePressed()
	{
		if(_battlePanel == null || !_battlePanel.activeSelf)
		{
			StartCoroutine(ShowParticles(0.1f));
			MegaManager.Instance.topBar.ShowPlayerInfo(true);
			MainMenuStaticVariables.inMainMenu = true;
		}

		DestroyRankingPanel();
	}

	void DestroyRankingPanel()
	{
		HoldersHelper.DestroyObject(rankingPanelRef);
		IsRankingActive = false;
	}

	public void OpenOpponents()
	{
		BattlePressed();
		GoToPVPPressed();
	}

	public void OpenMarket()
	{
		if(Input.touchCount > 1)
		{
			return;
		}

		if(PlayerManager.Instance.player.market.currentLevel == 0)
		{
			SoundManager.instance.PlayClick(ButtonClicks.ERROR);
			
			PopupManager.Instance.ShowAlertPopup(LocalizationManager.Instance.GetText(LocalizationConstants.TID_INFO_BUILDING_CLOSED),
			                                     LocalizationManager.Instance.GetText(LocalizationConstants.TID_INFO_REQUIREMENT_MARKET),
			                                     null, true, false);
			return;
		}

		SoundManager.instance.PlayClick(ButtonClicks.NORMAL);

		MainMenuStaticVariables.inMainMenu = false;
		
		HideParticles();
		MegaManager.Instance.topBar.HidePlayerInfo();
		
		_marketController = GenericSingleton<CachingLoader>.Instance.Load(marketPrefab, false, true, false, null).GetComponent<MarketController>();
		_marketController.transform.SetParent(mainPanel.transform, false);
		_marketController.gameObject.SetActive(true);
		_marketController.Init();
	}

	public void CloseMarket()
	{
		MainMenuStaticVariables.inMainMenu = true;
		
		_marketController = null;
		GenericSingleton<CachingLoader>.Instance.Destroy(marketPrefab, true, false);
		
		StartCoroutine(ShowParticles(0.1f));
		
		MegaManager.Instance.topBar.HideSimpleInfo();
		MegaManager.Instance.topBar.ShowPlayerInfo(true);
	}

	public void OpenMessageCenter()
	{
		SoundManager.instance.PlayClick(ButtonClicks.NORMAL);

		if(TutorialManager.instance.activeBattleTutorial == BattleTutorialsManager.NONE)
		{
			ChatManager.Instance.Show();
		}
		else
		{
			ChatManager.Instance.Hide();
		}

		ChatManager.Instance.MessagesPressed();
	}

	public void SetCurrentAttacks(int currentAttacks)
	{
		attacksBadgeText.text = currentAttacks.ToString();
		rootAttacksBadge.gameObject.SetActive(currentAttacks > 0);
	}

	public void StartLoading(BuildingButton but)
	{
		loadingPanel.gameObject.SetActive(true);
		var loadingTransform = loadingPanel.GetComponent<RectTransform>();
		var loadingFader = loadingPanel.GetComponent<CanvasGroupFader>();
		loadingTransform.anchoredPosition3D = Vector3.zero;
		loadingTransform.localScale = new Vector3(.65f, .65f, .65f);
		LeanTween.scale(loadingPanel, new Vector3(1, 1, 1), 10f / 60).setEase(LeanTweenType.linear).setDelay(0.1f).setOnComplete(LoadingPanelLoaded).setOnCompleteParam(but);
		StartCoroutine(loadingFader.StartFade(1, 0, 6, 0.1f, null));
		HideParticles();
	}

	public void LoadingPanelLoaded(object but)
	{
		Handheld.StartActivityIndicator();
		var loadingTransform = loadingPanel.GetComponent<RectTransform>();
		loadingTransform.localScale = new Vector3(1, 1, 1);
		var butt = (BuildingButton)but;
		LeanTween.delayedCall(0.1f, butt.OpenBuildingInstant);
	}

	public void HideLoading()
	{
		Handheld.StopActivityIndicator();
		loadingPanel.gameObject.SetActive(false);
	}

	public void ShowOptions()
	{
		MegaManager.Instance.topBar.Hide();
		mainPanel.gameObject.SetActive(false);

		HoldersHelper.LoadObjectAndGetComponent<OptionsController>(optionsControllerRef, renderCanvas.transform, true).Init();
		IsOptionsActive = true;

		HideParticles();
		
		ChatManager.Instance.Hide();
	}

	public void HideOptions()
	{
		MegaManager.Instance.topBar.Show();
		ChatManager.Instance.Show();
		MegaManager.Instance.topBar.ShowPlayerInfo(true);
		mainPanel.gameObject.SetActive(true);

		DestroyOptions();

		StartCoroutine(ShowParticles(0.35f));
	}

	void DestroyOptions()
	{
		HoldersHelper.DestroyObject(optionsControllerRef);
		IsOptionsActive = false;
	}

	public void ShowTimeBox()
	{
		MegaManager.Instance.topBar.Hide();

		HoldersHelper.LoadObjectAndGetComponent<TimeBoxController>(timeBoxControllerRef, mainPanel, true).Init();

		dontShowParticles = true;
		HideParticles();
		
		ChatManager.Instance.Hide();
	}

	public void HideTimeBox()
	{
		MegaManager.Instance.topBar.Show();
		ChatManager.Instance.Show();
		MegaManager.Instance.topBar.ShowPlayerInfo(true);
		dontShowParticles = false;
		DestroyTimeBox();
		StartCoroutine(ShowParticles(0.35f));
	}

	void DestroyTimeBox()
	{
		HoldersHelper.DestroyObject(timeBoxControllerRef);
	}

	public void ShowVideoAdsPopup()
	{
		MegaManager.Instance.topBar.Hide();

		_videoAdsPopup = HoldersHelper.LoadObjectAndGetComponent<VideoAdsPopup>(videoAdsPopup, mainPanel, true);
		_videoAdsPopup.Init();

		dontShowParticles = true;
		HideParticles();
		
		ChatManager.Instance.Hide();
	}

	public void CloseVideoAdsPopup()
	{
		MegaManager.Instance.topBar.Show();
		ChatManager.Instance.Show();
		MegaManager.Instance.topBar.ShowPlayerInfo(true);
		Instance.RefreshBars();
		dontShowParticles = false;
		HoldersHelper.DestroyObject(videoAdsPopup);
		_videoAdsPopup = null;

		StartCoroutine(ShowParticles(0.35f));
	}

	public void FeedbackPressed()
	{
		var player = PlayerManager.Instance;
		var subject = player.GetFeedbackSubject();
		var body = player.GetFeedbackBody();
		
#if UNITY_EDITOR
#else
		NativeToolbox.MessagingKit.ShowEmailComposer("support@studio-help.example", null, null, subject, body, null);
#endif
	}

	public void AllianceInfoChanged(string msg)
	{
		factionsBuildingButton.ShowFlag();

		if(!string.IsNullOrEmpty(msg) && !hiddenParticles)
		{
			if(!PopupManager.Instance.ShowAllianceStateMessage(msg, null, false))
			{
				GlobalVariables.Map.MESSAGE_TO_SHOW = msg;
			}
		}
		else
		{
			GlobalVariables.Map.MESSAGE_TO_SHOW = msg;
		}
	}
}
