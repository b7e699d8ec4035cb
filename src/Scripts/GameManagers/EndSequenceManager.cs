/*
 * Runs the post-battle screen for regular levels, PvP and event battles. StartEndSequence stores
 * the outcome and calls PrepareEndSequence, which saves state, builds the titan list, updates map
 * progress, hides the battle UI and grants forge packages on regular-level wins. It then reports
 * the result in the way the mode needs and starts a coroutine that shows the victory or defeat
 * panel and ends by enabling collectButton. After that, LateUpdate turns each single-touch release
 * into GoToNextStep, which walks through the turret percentage, the reward tables, skills, player
 * XP and the level-up chain, then presses the home button. GetTheRewardTypes is the shared
 * first-time / 100 percent / replay decision, and it relies on ManageFinishedLevel having already
 * rewritten the player's medal record.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Scene component holding all end-screen references, set up in the inspector under the OLD,
/// REFACTOR ADD and Pve Event headers. Progress is kept in private flags and counters, so each
/// screen instance runs one end sequence.
/// </summary>
public class EndSequenceManager : MonoBehaviour
{
  /// <summary>
  /// True only when ManageFinishedLevel saw this level missing from the player's map list on a win.
  /// Because that method adds the level right away, GetTheRewardTypes, AddParts, UnlockThings, PvE
  /// and prepareTitansArray test this flag next to ContainsKey so the first win is still
  /// recognised.
  /// </summary>
  public bool IsLevelCompletedForFirstTime { get; private set; }
  /// <summary>
  /// Drops the scene references and reward collections, and clears the static instance only when it
  /// still points at this component. A manager registered later by its own Awake is therefore left
  /// in place.
  /// </summary>
  private void OnDestroy()
  {
    victoryFX = null;
    collectButton = null;
    middleTrfyyIcon = null;
    middleTrofhyText = null;
    arrowUp = null;
    arrowDown = null;
    rewardsPanel = null;
    canvasVictory = null;
    victoryScreenPanel = null;
    artifactImage = null;
    pauseButtonFrame = null;
    homeButton = null;
    homeButtonBase = null;
    timer = null;
    sunRaysInCamera = null;
    popupImproveArmy = null;
    statusText = null;

    CleanUpUtils.CleanUp(ref rewardsPieces);
    CleanUpUtils.CleanUp(ref rewardsArtifacts);
    CleanUpUtils.CleanUp(ref parts);
    CleanUpUtils.CleanUp(ref stolenParts);
    if (instance == this)
    {
      instance = null;
    }

    rootLvlUp = null;
    rootLvlUpResources = null;
    lvlUpUranium = null;
    lvlUpTitanium = null;
    lvlUpCredits = null;
    rootLvlUpRewards = null;
    lvlUpUnlock = null;
    lvlUpSpeedup = null;
    lvlUpBuilding = null;
    rootLvlUpForges = null;
    lvlUpForgeCard = null;
    transformLevelUpPanelHidden = null;
    transformLevelUpPanelShown = null;
  }

  /// <summary>
  /// Seed applied to UnityEngine.Random in PrepareEndSequence. The same value is sent with the PvP
  /// result and stored in the local battle record, so the end screen and the reported battle share
  /// one seed.
  /// </summary>
  public static int RANDOM_SEED_TS;

	[Header("OLD")]
	public GameObject victoryFX;
	public GameObject collectButton;
  /// <summary>
  /// middleTrfyyIcon is shown in the PvP trophy panel and is also the template LateUpdate clones
  /// for flying trophies. middleTrofhyText holds the counted number as text, which LateUpdate
  /// parses back on every step.
  /// </summary>
  public GameObject middleTrfyyIcon;
  public Text middleTrofhyText;
  public GameObject arrowUp;
  public GameObject arrowDown;
  /// <summary>
  /// mineTrohpies shows the running trophy total during the PvP count, and rankingTrophy is the
  /// point the cloned trophy icons fly to.
  /// </summary>
  public Text mineTrohpies;
  public GameObject rankingTrophy;
  public GameObject rewardsPanel;
  public CardPiece[] rewardsPieces;
  public UIReward[] rewardsArtifacts;
  public GameObject canvasVictory;
  public GameObject victoryScreenPanel;
  public GameObject artifactImage;
  public GameObject pauseButtonFrame;
  public GameObject homeButton;
  public GameObject homeButtonBase;
  public GameObject timer;
  public GameObject sunRaysInCamera;
  public GameObject popupImproveArmy;
  public Text statusText;

	[Header("REFACTOR ADD")]
	public Transform middleBar;
	public GameObject textTurretsDestroyed;
	public GameObject middleBarMedal;

  [Space(20)]
  public GameObject popupBack;
  public GameObject textVictory;
  public GameObject victoryBadge;
  public Text textTurretsDestoryedNumber;

	public UILocalization textTrofiezWon;

	public RectTransform imageBottomBar;

	public NewSkillEndScreen[] newSkills;

	public TitanPlaceEndScreen[] titanPlaces;

	[Header("END REFACTOR ADD")]
	public bool _fromReqatreatButton;

  /// <summary>
  /// Set by finish. CallAfterVictoryAnim checks it so the skill and goal updates run once, and
  /// LateUpdate uses it to hold timeScale at 1 once a tutorial battle has finished.
  /// </summary>
  private bool _finished;
  /// <summary>
  /// parts also acts as the run-once guard of AddParts. UpdatePVPRewards points parts and
  /// stolenParts at the same stolen list.
  /// </summary>
  private List<PlayerTitanPart> parts;
  private List<PlayerTitanPart> stolenParts;
  /// <summary>
  /// Holds one entry per stolen artifact copy, filled by FillArtifacts and shown as cards in
  /// ShowRewardsNormal. It starts empty, so SendPVPCommands sends an empty list when
  /// UpdatePVPRewards never ran.
  /// </summary>
  private List<Artifact> stolenArtifacts = new List<Artifact>();
  private PlayerTitanPart ptp;
  /// <summary>
  /// While true, most waits in the end coroutines drop to zero. Each coroutine resets it to false
  /// once its panel is up, and finish resets it as well.
  /// </summary>
  private bool _speedUp;
  private bool _speedUpForTut;
  private bool _initiated;
  private bool _animateTrophies;
  /// <summary>
  /// Trophy total snapshotted in PrepareEndSequence for PvP. LateUpdate moves it by one per counted
  /// trophy while _animateTrophies is set and pushes it to the top bar.
  /// </summary>
  private int startTrophies;
  /// <summary>
  /// Guard so ApplyTurretsDestroyed reports the destroyed-turret counts to goals only once.
  /// </summary>
  private bool _turretsAdded;
  private bool _uncloked;

  public bool _heHasTheUnlockedTheSomething;
  /// <summary>
  /// Guard so moveAllTitansToDoorEntrance only orders the walk once, even though several coroutines
  /// call it.
  /// </summary>
  private bool _titansMovde;
  private bool xpAdded;

  /// <summary>
  /// Pilot cards filled by ShowPilots in the same order as _titans. Slots from the last titan up to
  /// the third are hidden.
  /// </summary>
  public UINewEndScreenPilot[] pilots;

  /// <summary>
  /// Pushed 3500 units right in PrepareEndSequence, tweened back by the end coroutines, then
  /// tweened another 3500 left, off screen, on step 1 of GoToNextStep.
  /// </summary>
  public RectTransform pilotsGrid;

	/// <summary>
	/// Both reward tables use the same slide-in: shift 3500 right, then tween 3500 left over 0.9 s.
	/// When they are dismissed they tween a further 3500 left and deactivate on completion.
	/// </summary>
	public RectTransform fullRewardTable;
  public RectTransform normalRewardTable;
  /// <summary>
  /// Parent for the cloned cards in the normal table. The 100 percent table instead parents its
  /// clones next to each template.
  /// </summary>
  public Transform normalRewardsContent;
	/// <summary>
	/// Card templates. Reward code clones each template's parent object, copies the parent's local
	/// transform, and finds the card component by a child name such as FullResources or ForgeCard.
	/// </summary>
	public GameObject piece;
	public GameObject artifact;
  public GameObject pilot;
  public GameObject resources;
  public GameObject speedup;
	public GameObject unlock;
	public GameObject building;
  public GameObject forge;

  /// <summary>
  /// XP card template. Its parent is cloned for the player XP card in both reward tables.
  /// </summary>
  public GameObject xpFullCard;

  //level up animation
  public GameObject rootLvlUp;
  public GameObject lvlUpWings;
  public Text lblLvlUpLevel;

  public GameObject rootLvlUpResources;
  public FullResourcesCard lvlUpUranium;
  public FullResourcesCard lvlUpTitanium;
  public FullResourcesCard lvlUpCredits;

  /// <summary>
  /// Anchors for the level-up panels. Each panel is placed at Hidden, tweened to Center when shown,
  /// and tweened to Shown when the next panel replaces it.
  /// </summary>
  public Transform transformLevelUpPanelHidden;
  public Transform transformLevelUpPanelCenter;
  public Transform transformLevelUpPanelShown;

  public GameObject rootLvlUpRewards;
  public FullUnlockCard lvlUpUnlock;
  public FullSpeedUpCard lvlUpSpeedup;
  public FullBuildingCard lvlUpBuilding;

  public GameObject rootLvlUpForges;
  public MapForgeReward lvlUpForgeCard;



  /// <summary>
  /// Set at the end of ShowRewardsNormal. ShowLevelUpRewards(int) only slides the reward tables
  /// away when it is set.
  /// </summary>
  public bool rewardShowed;
  public bool rewardPilotShowed;

  /// <summary>
  /// Flight time in seconds of each resource trail in CreateResourceTrailFx.
  /// </summary>
  public float ResourcesAnimTime = 0.5f;
  /// <summary>
  /// Seconds before a spawned shine effect on the top bar is destroyed.
  /// </summary>
  public float ShineLifeTime = 1.2f;

  private Camera _cam;
  /// <summary>
  /// Both are filled on the first GetPosInCanvas call and reused afterwards, so the panel size is
  /// read once.
  /// </summary>
  private Vector2 _halfPanelSize;

  public bool addTheRewardGlobal = true;

  /// <summary>
  /// Guard so ManagePlayerXp adds the level's player XP only once per end screen.
  /// </summary>
  private bool _addedXp;

  /// <summary>
  /// Static handle to the live end-screen manager, set in Awake and cleared in OnDestroy.
  /// AddResources reads wasAutobattle through it.
  /// </summary>
  public static EndSequenceManager instance;


  [Header("Pve Event")]
  public GameObject EventPointsTitleGrp;
  public GameObject DestructionPointsGrp;
  public GameObject EventPointsXGrp;
  public GameObject TimeLeftPointsGrp;
  public Text DestructionPointsTxt;
  public Text DestructionPointsValueTxt;
  public Text TimeLeftPointsTxt;
  public Text TimeLeftPointsValueTxt;
  public Text TotalPointsTxt;

  /// <summary>
  /// Duration of each fade and slide in the event points reveal. It becomes zero while _speedUp is
  /// set.
  /// </summary>
  public float AppearAnimTime;


  /// <summary>
  /// PvP trophy count timers. _countTimeToNextTrohpy accumulates frame time until it reaches
  /// _timeToNextTrohpy, and _coubtTimeToShowTrophyIcon limits how often a flying icon spawns.
  /// </summary>
  private float _countTimeToNextTrohpy;
  private float _timeToNextTrohpy;

  private float _coubtTimeToShowTrophyIcon;

  /// <summary>
  /// Copied from GlobalVariables.AUTOBATTLE in PrepareEndSequence. It picks the autobattle
  /// analytics and command path, adds titan-button titans in prepareTitansArray, skips the camera
  /// move in PvE and changes the resource section label.
  /// </summary>
  public bool wasAutobattle;

  /// <summary>
  /// Created only on a winning replay of a regular level, and filled only with the packages the
  /// chance roll granted. It stays an empty list when the roll misses and null when no replay was
  /// rewarded, which ShowRewardsNormal checks.
  /// </summary>
  public List<KeyValuePair<int, int>> replayForgePackGiven;

  /// <summary>
  /// Set when ManageFinishedLevel raises an existing level's medal count. By then the record
  /// already holds the new count, so the stored-versus-earned comparison in GetTheRewardTypes would
  /// fail; this flag keeps the 100 percent reward.
  /// </summary>
  private bool _medalWasJustAddedYouBatsrad = false;
  /// <summary>
  /// Built once by prepareTitansArray and reused. Readers call prepareTitansArray first or run
  /// after PrepareEndSequence has built it.
  /// </summary>
  private List<GameObject> _titans;

  /// <summary>
  /// Registers this component as the static instance as soon as it loads, before any end sequence
  /// can start.
  /// </summary>
  private void Awake()
  {
    instance = this;
  }

  /// <summary>
  /// Common setup run first by StartEndSequence for every mode. _win must already be set because
  /// the medal, tactical pause hint, status text and reward flags read it. It snapshots autobattle,
  /// saves the player, builds _titans and updates regular-level progress. It then tears down the
  /// battle UI and defenses, adds the reward t and u totals to addT and addU, and grants forge
  /// packages on regular-level wins.
  /// </summary>
  private void PrepareEndSequence()
  {
    // Moves the pilot cards 3500 units right, off screen. Each end coroutine later tweens them
    // back by the same amount.
    pilotsGrid.anchoredPosition3D += Vector3.right * 3500f;
    this.collectButton.SetActive(false);
    this.rootLvlUp.gameObject.SetActive(false);
    this.lvlUpWings.gameObject.SetActive(false);
    this.wasAutobattle = GlobalVariables.AUTOBATTLE;
    if (MegaManagerBattle.instance.isPvP)
    {
      MegaManager.Instance.topBar.HidePVP();
    }
    GlobalVariables.Map.GO_TO_MAIN = true;
    PlayerManager.Instance.player.SaveData();
    // Builds _titans now, while the battle objects still exist, so the analytics, commands and
    // pilot cards that follow all use the same list.
    prepareTitansArray(false);

    UnityEngine.Random.seed = RANDOM_SEED_TS;

    if (MegaManagerBattle.instance.isPvP)
    {
      // The top bar is pinned to the pre-battle trophy count, and the same value is kept in
      // startTrophies so LateUpdate can count it up or down visibly.
      MegaManager.Instance.topBar.OverrideTrophies(PlayerManager.Instance.player.trophies);
      this.startTrophies = PlayerManager.Instance.player.trophies;
    }
    else if (!MegaManagerBattle.instance.isPveEvent)
    {
      // Regular levels only. ManageFinishedLevel must run before UnlockThings and before
      // GetTheRewardTypes below, since both depend on IsLevelCompletedForFirstTime and on the
      // medal entry it writes.
      this.ManageFinishedLevel();
      this.UnlockThings();
    }
    GlobalVariables.GAME_FINISHED = true;

    this._initiated = true;
    Time.timeScale = 1f;

    if (_win && !MegaManagerBattle.instance.isPvP && !MegaManagerBattle.instance.isPveEvent)
    {
      GlobalVariables.LEVEL_WON = GlobalVariables.ruinLevelGenerationData.levelId;
    }

    // On a loss without a tactical pause used, the hint for the next battle is queued. Regular
    // levels show it only from sector 3 on, while PvP and events always show it.
    if (!GlobalVariables.TACTICAL_PAUSE_USED && !_win)
    {
      if (!MegaManagerBattle.instance.isPvP && !MegaManagerBattle.instance.isPveEvent)
      {
        if (GlobalVariables.ruinLevelGenerationData.sector >= 3)
        {
          InfoBattlePanelManager.ShowInfoTacticalPauseOnNextBattle();
        }
      }
      else
      {
        InfoBattlePanelManager.ShowInfoTacticalPauseOnNextBattle();
      }
    }

    PlayModeUIControl.instance.DestroyCountDownAudio();
    // Each defense still alive gets an OnDestroy message. Null entries and entries whose object is
    // gone are skipped, and receivers are optional.
    foreach (BattleObject battleObject in ObjectCreationManager.ALL_DEFENSES)
    {
      if (battleObject != null)
      {
        if (battleObject.obj != null)
        {
          battleObject.obj.SendMessage("OnDestroy", SendMessageOptions.DontRequireReceiver);
        }
      }
    }
    // The selection plane is removed only when the selected titan still has an object, but the
    // selection reference is cleared in every case.
    if (MoveAndSelectComponent.SELECTED_OBJECT != null)
    {
      if (MoveAndSelectComponent.SELECTED_OBJECT.obj != null)
      {
        MoveAndSelectComponent.SELECTED_OBJECT.moveAndSelectComponent.destroySelectionPlane();
      }
    }
    MoveAndSelectComponent.SELECTED_OBJECT = null;
    SoundManager.instance.StopMusic();
    StatsControl.turnOffAllBars();
    this.pauseButtonFrame.SetActive(false);
    UIManager.instance.retreatButton.SetActive(false);
    UIManager.instance.chooseAttackType.SetActive(false);
    TitanSelectButtonsManager.instance.titansPanelSelected.SetActive(false);
    if (this.sunRaysInCamera != null)
    {
      this.sunRaysInCamera.SetActive(false);
    }
    UIManager.instance.canvas.SetActive(false);
    UIManager.instance.canvasInfoBattle.SetActive(false);
    TitanSelectButtonsManager.instance.hidePanelSkills();
    SkillsManager.instance.ClearAllSkillsInits(false);
    // A loss shows the status text's parent with the localized lose text, and a win hides the
    // status text itself.
    if (!this._win)
    {
      this.statusText.transform.parent.gameObject.SetActive(true);
      this.statusText.GetComponent<Text>().text = LocalizationManager.Instance.GetText("tid_lose");
    }
    else
    {
      this.statusText.gameObject.SetActive(false);
    }

    // The reward flags add up, so a first win that also reached 100 percent adds both the
    // FIRST_TIME and FOR_100_PERCENT amounts; t values of 200 and 50 give addT 250. These totals
    // only feed analytics in SendPVEEndCommand, and the amounts actually credited come from the
    // reward table coroutines.
    bool[] TYPES = this.GetTheRewardTypes();
    if (TYPES[0])//first time
    {
      addU += GameDataManager.Instance.mapRewardsData[MapRewardsType.FIRST_TIME][GlobalVariables.ruinLevelGenerationData.levelId].u;
      addT += GameDataManager.Instance.mapRewardsData[MapRewardsType.FIRST_TIME][GlobalVariables.ruinLevelGenerationData.levelId].t;
    }
    if (TYPES[1])//100%
    {
      addU += GameDataManager.Instance.mapRewardsData[MapRewardsType.FOR_100_PERCENT][GlobalVariables.ruinLevelGenerationData.levelId].u;
      addT += GameDataManager.Instance.mapRewardsData[MapRewardsType.FOR_100_PERCENT][GlobalVariables.ruinLevelGenerationData.levelId].t;
    }
    if (TYPES[2])//other
    {
      addU += GameDataManager.Instance.mapRewardsData[MapRewardsType.ANY_OTHER][GlobalVariables.ruinLevelGenerationData.levelId].u;
      addT += GameDataManager.Instance.mapRewardsData[MapRewardsType.ANY_OTHER][GlobalVariables.ruinLevelGenerationData.levelId].t;
    }

    // Forge packages are granted here, at once, for regular-level wins. The reward tables later
    // only display them as cards.
    if (_win && !MegaManagerBattle.instance.isPvP && !MegaManagerBattle.instance.isPveEvent)
    {
      ForgeBuilding forge = PlayerManager.Instance.player.forge;
      if (TYPES[0])//first time
      {
        foreach (KeyValuePair<int, int> pair in GameDataManager.Instance.mapRewardsData[MapRewardsType.FIRST_TIME][GlobalVariables.ruinLevelGenerationData.levelId].forge_packages)
        {
          forge.AddFree(pair.Key, pair.Value);
        }
      }
      if (TYPES[1])//100%
      {
        foreach (KeyValuePair<int, int> pair in GameDataManager.Instance.mapRewardsData[MapRewardsType.FOR_100_PERCENT][GlobalVariables.ruinLevelGenerationData.levelId].forge_packages)
        {
          forge.AddFree(pair.Key, pair.Value);
        }
      }
      if (TYPES[2])//other
      {
        // A new list is created for every winning replay before the roll, so ShowRewardsNormal
        // sees an empty list rather than null when the roll misses.
        replayForgePackGiven = new List<KeyValuePair<int, int>>();

        uint random = ObmelorRandomManager.Instance.GetRandom(0, 10000);
        // The chance is scaled to ten thousandths. A chancesToGetForgeReplayReward of 0.25 gives
        // 2500, so the replay packages are granted only when the roll comes out below 2500.
        uint chances = (uint)Mathf.RoundToInt(GameDataManager.Instance.chancesToGetForgeReplayReward * 10000f);
        if (random < chances)
        {
          foreach (KeyValuePair<int, int> pair in GameDataManager.Instance.mapRewardsData[MapRewardsType.ANY_OTHER][GlobalVariables.ruinLevelGenerationData.levelId].forge_packages)
          {
            replayForgePackGiven.Add(new KeyValuePair<int, int>(pair.Key, pair.Value));
            forge.AddFree(pair.Key, pair.Value);
          }
        }
      }
    }
  }
  /// <summary>
  /// Outcome of the battle, set first by StartEndSequence and read by nearly every step that
  /// follows.
  /// </summary>
  public bool _win;
  /// <summary>
  /// Entry point of the end screen. It stores the outcome, runs PrepareEndSequence, then sends the
  /// result the way each mode needs and starts the matching presentation coroutine. immediately
  /// only affects regular levels, where it skips the waits and the titan walk to the door.
  /// </summary>
  public void StartEndSequence(bool win, bool immediately = false)
  {
    this._win = win;
    PrepareEndSequence();

    // With multitouch off Unity reports at most one touch, which is what the touchCount == 1 check
    // in LateUpdate expects.
    Input.multiTouchEnabled = false;

    if (MegaManagerBattle.instance.isPvP)
    {
      // Read later by UpdatePVPRewards and UpdateStatsAndSendPVPRewards to decide whether pilot XP
      // and stolen items apply.
      GlobalVariables.PvP.HAS_WON_LAST_BATTLE = this._win;

      // Alliance defense checks and self-defense tests only choose where the exit goes; only a
      // real PvP battle sends its result from here.
      if (GlobalVariables.PvP.PVP_MODE == PvPMode.CHECK_DEFENSES_ALLIANCE)
      {
        GlobalVariables.PvP.EXIT_TARGET = PvPExitTarget.ALLIANCE;
      }
      else
      {
        if (MegaManagerBattle.instance.isSelfDefenseTest)
        {
          GlobalVariables.PvP.EXIT_TARGET = PvPExitTarget.SELF_DEFENSES;
        }
        else
        {
          // The result goes out with the seed, the titans, the ranking and the enemy's DEFENSE
          // building level. The send_pvp_service preference is then removed if present.
          ConnectionManager.Instance.SendPVPResult(this._win, GlobalVariables.PvP.ENEMY_PLAYER.UID, this._titans, GlobalVariables.PvP.RANKING, RANDOM_SEED_TS, GlobalVariables.PvP.ENEMY_PLAYER.GetBuildingLevelByBuildingType(BuildingType.DEFENSE));
          if (PlayerPrefs.HasKey("send_pvp_service"))
          {
            PlayerPrefs.DeleteKey("send_pvp_service");
          }

          SimpleJSON.JSONClass revengePlayer = GlobalVariables.PvP.REVENGE_PLAYER_DATA;
          if (revengePlayer != null)
          {
            if (this._win)
            {
              // On a winning revenge, attacker id and ts are joined with an underscore, for
              // example p1_42, and appended to the JSON array stored under Revenges. The revenge
              // data is then cleared, and win or lose the exit target becomes NULL instead of the
              // PvP panel.
              string stealKey = revengePlayer["attacker"].AsObject["id"].Value + "_" + revengePlayer["ts"].Value;
              string revengesPref = PlayerPrefs.GetString("Revenges");
              SimpleJSON.JSONArray revengeArray = string.IsNullOrEmpty(revengesPref) ? new SimpleJSON.JSONArray() : SimpleJSON.JSON.Parse(revengesPref).AsArray;
              revengeArray.Add(stealKey);
              PlayerPrefs.SetString("Revenges", revengeArray.ToString());
              GlobalVariables.PvP.REVENGE_PLAYER_DATA = null;
            }

            GlobalVariables.PvP.EXIT_TARGET = PvPExitTarget.NULL;
          }
          else
          {
            GlobalVariables.PvP.EXIT_TARGET = PvPExitTarget.PVP_PANEL;
          }
        }
      }
      StartCoroutine(this.PvP());
    }
    else if (MegaManagerBattle.instance.isPveEvent)
    {
      // _titans is normally already built by PrepareEndSequence; it is built here only if it is
      // still missing.
      if (_titans == null)
        prepareTitansArray(false);
      this.SendPveEventEndCommand();
      // The event is read before the global is cleared, and SendPveEventEndCommand must run first
      // because it reads SelectedEvent itself.
      PVEEventData pveEvent = GlobalVariables.PveEvents.SelectedEvent;
      GlobalVariables.PveEvents.SelectedEvent = null;
      StartCoroutine(this.PveEvent(pveEvent));
    }
    else
    {
      this.SendPVEEndCommand();

      GlobalObservableWK.Notify(EObserverMessageWK.EndBattleScreenBegins, this);

      StartCoroutine(this.PvE(win, immediately));
    }
  }

  /// <summary>
  /// Medals for the current regular level: 1 when the turret percentage reaches 100, otherwise 0.
  /// PvP and event battles always return 0.
  /// </summary>
  private int GetMedals()
  {
    if (MegaManagerBattle.instance.isPvP || MegaManagerBattle.instance.isPveEvent)
    {
      return 0;
    }
    float turretsDestroyedPercentage = GetTurrentsPercentage();
    if (turretsDestroyedPercentage >= 100f)
    {
      return 1;
    }
    else
    {
      return 0;
    }
  }

  /// <summary>
  /// Share of turrets destroyed, from 0 to 100. For example, 15 of 20 gives 75. A map with no
  /// turrets counts as 100, so it always earns the medal.
  /// </summary>
  private static float GetTurrentsPercentage()
  {
    float turretsDestroyedPercentage = 0f;
    int turretsAmount = GlobalVariables.Statistics.ALL_TURRETS;
    int destroyedTurretsAmount = GlobalVariables.Statistics.DESTROYED_TURRETS;
    if (GlobalVariables.Statistics.ALL_TURRETS == 0)
    {
      turretsDestroyedPercentage = 100f;
    }
    else
    {
      turretsDestroyedPercentage = (float)destroyedTurretsAmount / (float)turretsAmount * 100f;
    }
    return turretsDestroyedPercentage;
  }

  /// <summary>
  /// Reports an event battle to analytics and to the server. timeOutWon is true when the battle
  /// clock reached zero, and the remaining time is sent as is.
  /// </summary>
  private void SendPveEventEndCommand()
  {
    if (_titans == null)
      prepareTitansArray(false);

    bool timeOutWon = GlobalVariables.TIME_TO_LOOSE <= 0f;
    PVEEventData pvePveEvent = GlobalVariables.PveEvents.SelectedEvent;
    AnalyticsManager.Instance.PveEventBattleEnd(pvePveEvent.EventId, _win, timeOutWon, GlobalVariables.TIME_TO_LOOSE, _titans, GetTurrentsPercentage());
    CommandManager.Instance.SendPveEventEndCommand(pvePveEvent.EventId, GlobalVariables.Statistics.TURRETS_DESTROYED_TOTAL, _titans, _win, GlobalVariables.TIME_TO_LOOSE);
  }

  /// <summary>
  /// Reports a regular-level battle. Manual battles send analytics (level -1 during tutorials) with
  /// the addT and addU totals prepared in PrepareEndSequence, plus the end command with the retreat
  /// flag. Autobattles use their own analytics and command and also count toward the autobattle
  /// goal.
  /// </summary>
  private void SendPVEEndCommand()
  {
    if (this._titans == null)
      this.prepareTitansArray(false);

    int levelId = GlobalVariables.ruinLevelGenerationData.levelId;
    if (!this.wasAutobattle)
    {
      bool timeOutWon = GlobalVariables.TIME_TO_LOOSE <= 0f;
      if (TutorialManager.instance.active)
      {
        AnalyticsManager.Instance.BattleEnd(-1, _win, timeOutWon, GlobalVariables.TIME_TO_LOOSE, _titans, GetTurrentsPercentage(), addT, addU);
      }
      else
      {
        AnalyticsManager.Instance.BattleEnd(levelId, _win, timeOutWon, GlobalVariables.TIME_TO_LOOSE, _titans, GetTurrentsPercentage(), addT, addU);
      }

      CommandManager.Instance.SendPVEEndCommand(levelId, GlobalVariables.Statistics.TURRETS_DESTROYED_TOTAL, _titans, _win, _fromReqatreatButton);
    }
    else
    {
      AnalyticsManager.Instance.AutoBattle(levelId, _titans, _win, GetTurrentsPercentage());
      PlayerManager.Instance.player.goals.AutoBattleUsed();
      CommandManager.Instance.SendPVEAutoBattleCommand(levelId, _titans, 0, _win);
    }
  }

  /// <summary>
  /// Updates the player's medal record for the current map mode, on a win only. A new level is
  /// added with its medals and marked as a first completion. An existing level is replaced only
  /// when the new medal count is higher. WAS_CONQUERED tells the map whether the level was already
  /// known.
  /// </summary>
  private void ManageFinishedLevel()
  {
    int medals = GetMedals();
    this.IsLevelCompletedForFirstTime = false;
    if (_win)
    {
      if (!PlayerManager.Instance.player.availablePveMaps[GlobalVariables.Map.PVE_MODE].ContainsKey(GlobalVariables.ruinLevelGenerationData.levelId))
      {
        IsLevelCompletedForFirstTime = true;

        SingleMapController.WAS_CONQUERED = false;
        PlayerManager.Instance.player.availablePveMaps[GlobalVariables.Map.PVE_MODE].Add(GlobalVariables.ruinLevelGenerationData.levelId, medals);
      }
      else
      {
        SingleMapController.WAS_CONQUERED = true;
        // With 0 stored and 1 earned, the entry is removed, re-added as 1 and flagged for the 100
        // percent reward. With 1 stored and 1 earned, nothing changes and no 100 percent reward
        // follows.
        if (PlayerManager.Instance.player.availablePveMaps[GlobalVariables.Map.PVE_MODE][GlobalVariables.ruinLevelGenerationData.levelId] < medals)
        {
          this._medalWasJustAddedYouBatsrad = true;
          PlayerManager.Instance.player.availablePveMaps[GlobalVariables.Map.PVE_MODE].Remove(GlobalVariables.ruinLevelGenerationData.levelId);
          PlayerManager.Instance.player.availablePveMaps[GlobalVariables.Map.PVE_MODE].Add(GlobalVariables.ruinLevelGenerationData.levelId, medals);
        }
      }
      // During tutorials the tutorial's own map list also records the level with its medals.
      if (TutorialManager.instance.active)
      {
        TutorialManager.availablePveMaps.Add(GlobalVariables.ruinLevelGenerationData.levelId, medals);
      }

      if (GlobalVariables.ruinLevelGenerationData.bossId != 0)
      {
        PlayerManager.Instance.player.goals.CheckBossesDefeated();
      }
    }
  }

  /// <summary>
  /// Adds the level's player XP once per end screen and returns how many levels the player gained.
  /// Losses, second calls, PvP, events and tutorials return 0 without adding anything. The XP sum
  /// follows the reward flags, and AddXP receives BackToNormalTime as its callback.
  /// </summary>
  public int ManagePlayerXp()
  {
    if (!_win)
    {
      return 0;
    }

    if (_addedXp)
    {
      return 0;
    }

    if (MegaManagerBattle.instance.isPvP || MegaManagerBattle.instance.isPveEvent)
    {
      return 0;
    }

    if (TutorialManager.instance.active)
    {
      return 0;
    }

    int result = 0;
    // The flags add up. A first win at 100 percent with player_xp of 50 and 30 adds 80.
    bool[] TYPES = this.GetTheRewardTypes();
    if (TYPES[0])//first time
    {
      result += GameDataManager.Instance.mapRewardsData[MapRewardsType.FIRST_TIME][GlobalVariables.ruinLevelGenerationData.levelId].player_xp;
    }
    if (TYPES[1])//100%
    {
      result += GameDataManager.Instance.mapRewardsData[MapRewardsType.FOR_100_PERCENT][GlobalVariables.ruinLevelGenerationData.levelId].player_xp;
    }
    if (TYPES[2])//other
    {
      result += GameDataManager.Instance.mapRewardsData[MapRewardsType.ANY_OTHER][GlobalVariables.ruinLevelGenerationData.levelId].player_xp;
    }
    // The guard is set before AddXP, so a level-up callback that leads back here cannot add the XP
    // twice.
    _addedXp = true;

    int levelsUp = PlayerManager.Instance.player.AddXP(result, BackToNormalTime);

    return levelsUp;
  }

  public  void PauseTime()
  {
    Time.timeScale = 0f;
  }

  /// <summary>
  /// Shows both loading panels and restores normal time. It is handed to AddXP as a callback.
  /// </summary>
  public void BackToNormalTime()
  {
    UILoadingPanelText.instance.panel.SetActive(true);
    UILoadingPanelControl.instance._panel.SetActive(true);
    Time.timeScale = 1f;
  }

  /// <summary>
  /// Fills the pilot cards. Titans count as deployed survivors when their button's armor slider is
  /// above zero. XP_EARNED is derived per mode and divided evenly among the survivors. addXp
  /// decides whether the XP is applied to the pilots or only displayed.
  /// </summary>
  private void ShowPilots(bool addXp)
  {
    int titansDeployed = 0;
    foreach (GameObject titan in this._titans)
    {
      if (titan.GetComponent<StatsControl>().armorSliderFromMyButton.value > 0f)
      {
        titansDeployed++;
      }
    }

    // Event battles leave XP_EARNED as it is. Regular levels rebuild it from the reward flags, and
    // PvP adds the pvpStartData XP of the current PvP level to the existing value.
    if (!MegaManagerBattle.instance.isPveEvent)
      if (!MegaManagerBattle.instance.isPvP)
      {
        GlobalVariables.Statistics.XP_EARNED = 0;
        bool[] TYPES = this.GetTheRewardTypes();
        if (TYPES[0])//first time
        {
          GlobalVariables.Statistics.XP_EARNED += GameDataManager.Instance.mapRewardsData[MapRewardsType.FIRST_TIME][GlobalVariables.ruinLevelGenerationData.levelId].xp;
        }
        if (TYPES[1])//100%
        {
          GlobalVariables.Statistics.XP_EARNED += GameDataManager.Instance.mapRewardsData[MapRewardsType.FOR_100_PERCENT][GlobalVariables.ruinLevelGenerationData.levelId].xp;
        }
        if (TYPES[2])//other
        {
          GlobalVariables.Statistics.XP_EARNED += GameDataManager.Instance.mapRewardsData[MapRewardsType.ANY_OTHER][GlobalVariables.ruinLevelGenerationData.levelId].xp;
        }
      }
      else
      {
        GlobalVariables.Statistics.XP_EARNED += GameDataManager.Instance.pvpStartData[GlobalVariables.PvP.LEVEL].xp;
      }

    // Losses and self-defense tests earn no pilot XP.
    if ((!this._win) || MegaManagerBattle.instance.isSelfDefenseTest)
    {
      GlobalVariables.Statistics.XP_EARNED = 0;
    }
    // For example, an XP_EARNED of 100 over 3 survivors rounds to 33 each. With no survivors the
    // float division gives no usable number, so the result is overwritten with 0 just below.
    int xpPerTitan = Mathf.RoundToInt((float)GlobalVariables.Statistics.XP_EARNED / (float)titansDeployed);

    if (titansDeployed == 0)
    {
      xpPerTitan = 0;
    }

    // Every titan in _titans gets a card, destroyed ones included, each with its own armor value
    // and the same per-titan share.
    int i = 0;
    foreach (var t in this._titans)
    {
      float armor = t.GetComponent<StatsControl>().armorSliderFromMyButton.value;

      animateXP(this.pilots[i], t.GetComponent<ObjectID>().titanClass.pilot, xpPerTitan, armor, t.GetComponent<ObjectID>().titanClass, addXp);
      i++;
    }
    // Remaining slots up to the third are hidden by deactivating the card's parent.
    for (; i < 3; i++)
    {
      this.pilots[i].transform.parent.gameObject.SetActive(false);
    }
  }

  /// <summary>
  /// Fills one pilot card. It shows the photo and the four stats as they were before XP, lets
  /// Utils.ManagePilotXP apply or display the share together with the armor value, then reads the
  /// stats again and shows a plus label for each stat that grew.
  /// </summary>
  private void animateXP(UINewEndScreenPilot tpes, global::PlayerPilot pilot, int xpPerTitan, float armor, global::Titan t, bool addXp)
  {
    if (xpAdded)
    {
      return;
    }
    tpes.lblDamagePlus.gameObject.SetActive(false);
    tpes.lblSpeedPlus.gameObject.SetActive(false);
    tpes.lblArmorPlus.gameObject.SetActive(false);
    tpes.lblResPlus.gameObject.SetActive(false);
    string name = pilot.name;
    tpes.img.sprite = SharedImagesManagerEx.Instance.GetPilotPhoto(name);
    int damage = pilot.GetDamageStat();
    int speed = pilot.GetSpeedStat();
    int armority = pilot.GetArmorStat();
    int resistance = pilot.GetResistance();
    tpes.lblDamage.text = damage.ToString("n0");
    tpes.lblSpeed.text = speed.ToString("n0");
    tpes.lblArmor.text = armority.ToString("n0");
    tpes.lblRes.text = resistance.ToString("n0");
    Utils.ManagePilotXP(
        pilot,
        xpPerTitan,
        addXp,
        tpes.initialXp,
        tpes.addXp,
        null,
        tpes.lblLevel,
        null,
        null,
        null,
        armor
    );

    int damageFinal = pilot.GetDamageStat();
    int speedFinal = pilot.GetSpeedStat();
    int armorityFinal = pilot.GetArmorStat();
    int resistanceFinal = pilot.GetResistance();
    if ((damageFinal - damage) > 0)
    {
      tpes.lblDamagePlus.text = "+" + damageFinal.ToString("n0");
      tpes.lblDamagePlus.gameObject.SetActive(true);
    }
    if ((speedFinal - speed) > 0)
    {
      tpes.lblSpeedPlus.text = "+" + speedFinal.ToString("n0");
      tpes.lblSpeedPlus.gameObject.SetActive(true);
    }
    if ((armorityFinal - armority) > 0)
    {
      tpes.lblArmorPlus.text = "+" + armorityFinal.ToString("n0");
      tpes.lblArmorPlus.gameObject.SetActive(true);
    }
    if ((resistanceFinal - resistance) > 0)
    {
      tpes.lblResPlus.text = "+" + resistanceFinal.ToString("n0");
      tpes.lblResPlus.gameObject.SetActive(true);
    }
  }

  /// <summary>
  /// Event-battle presentation. On a win the camera targets the door and the titans walk there
  /// without the tutorial step. Then the canvas, the pilot cards (XP not applied), the badge or
  /// defeat text and the sound appear, time is restored and collectButton is enabled.
  /// </summary>
  private IEnumerator PveEvent(PVEEventData pveEvent)
  {
    this.ShowPilots(false);
    if (_win)
    {
      CameraControl.instance.target = GridControl.instance.doorObject.transform;
      if (!CameraControl.instance.checkIfCameraAroundDoors(false))
      {
        // The short wait only happens when the camera is not already around the doors.
        yield return new WaitForSeconds(this._speedUp ? 0f : 0.2f);
      }
      this.moveAllTitansToDoorEntrance(false);

      // Leaves 3 s for the titans to walk to the door. In tutorials this wait is never skipped.
      yield return new WaitForSeconds(this._speedUp && !TutorialManager.instance.active ? 0f : 3f);
    }
    this._speedUpForTut = true;
    canvasVictory.SetActive(true);
    popupBack.SetActive(true);
    MegaManager.Instance.topBar.ShowPlayerInfo(false);

    // Slides the pilot cards back from their off-screen offset. rewardPilotShowed is set when the
    // tween finishes.
    LeanTween.move(pilotsGrid, pilotsGrid.anchoredPosition3D + Vector3.left * 3500f, 0.9f).setEase(LeanTweenType.easeOutCubic).onComplete = ()=>{
      rewardPilotShowed = true;
    };
    if (this._win)
    {
      SoundManager.instance.playSound(Sounds.SID_ENDPANEL_WIN);
      victoryBadge.SetActive(true);
      // The badge pops to about 0.915 scale with an elastic ease, then the victory effect follows
      // after 0.18 s unless sped up.
      LeanTween.scale(victoryBadge.GetComponent<RectTransform>(), Vector3.one * 0.9150873f, 0.48f).setEase(LeanTweenType.easeOutElastic);
      yield return new WaitForSeconds(_speedUp || !this._win ? 0f : 0.18f);
      victoryFX.SetActive(true);
    }
    else
    {
      SoundManager.instance.playSound(Sounds.SID_ENDPANEL_LOOSE);
      textVictory.SetActive(true);
    }

    yield return new WaitForSeconds(this._speedUp ? 0f : 1f);

    this.timer.SetActive(false);
    this._speedUp = false;
    Time.timeScale = 1f;

    this.collectButton.SetActive(true);
  }

  /// <summary>
  /// Started by GoToNextStep with the pilot slide-out time as the delay. On a win it scores the
  /// event: destruction points are the rounded turret percentage times TurretsMultiplier, time
  /// points are the rounded seconds left times TimeMultiplier, and the total is their product. For
  /// example, 80 percent times 10 gives 800, 30 s times 2 gives 60, and the total is 48000.
  /// </summary>
  private IEnumerator DoPveEventAnim(float delay)
  {
    yield return new WaitForSeconds(delay);
    if (this._win)
    {
      PVEEventsManager gameData = GameDataManager.Instance.pveEventsManager;
      Player player = PlayerManager.Instance.player;
      LocalizationManager localize = LocalizationManager.Instance;

      int turretsDestroyedPercentage = Mathf.RoundToInt(GetTurrentsPercentage());
      int timeLeft = Mathf.RoundToInt(GlobalVariables.TIME_TO_LOOSE);
      int destructionPoints = Mathf.RoundToInt(turretsDestroyedPercentage * gameData.TurretsMultiplier);
      int timeLeftPoints = Mathf.RoundToInt(timeLeft * gameData.TimeMultiplier);
      int totalPoints = destructionPoints * timeLeftPoints;

      // The player's event points only ever go up to the best total.
      if (player.PveEventPoints < totalPoints)
      {
        player.PveEventPoints = totalPoints;
      }

      string pointsStr = localize.GetText("tid_pveevent_points");
      this.DestructionPointsTxt.text = string.Format(localize.GetText("tid_pveevent_destruction"), turretsDestroyedPercentage);
      this.DestructionPointsValueTxt.text = string.Format(pointsStr, destructionPoints);
      this.TimeLeftPointsTxt.text = string.Format(localize.GetText("tid_pveevent_time"), Utils.SecondsToDHMS(timeLeft));
      this.TimeLeftPointsValueTxt.text = string.Format(pointsStr, timeLeftPoints);
      this.TotalPointsTxt.text = string.Format(localize.GetText("tid_pveevent_total"), totalPoints);

      float animTime = this._speedUp ? 0f : this.AppearAnimTime;
      this.EventPointsTitleGrp.SetActive(true);
      this.DestructionPointsGrp.SetActive(true);
      // Each row starts 3000 units to the right and slides to x 0 while fading in.
      // setUseEstimatedTime makes the tweens run on real time rather than scaled time.
      Vector3 pos = this.DestructionPointsGrp.transform.localPosition;
      pos.x = 3000f;
      this.DestructionPointsGrp.transform.localPosition = pos;
      LeanTween.alpha(this.EventPointsTitleGrp, 1f, animTime).setFrom(0f).setUseEstimatedTime(true);
      LeanTween.alpha(this.DestructionPointsGrp, 1f, animTime).setFrom(0f).setUseEstimatedTime(true);
      LeanTween.moveLocalX(this.DestructionPointsGrp, 0f, animTime).setEase(LeanTweenType.easeOutQuad).setUseEstimatedTime(true);

      // Each next row starts at 70 percent of the previous row's animation, so the rows overlap.
      yield return new WaitForSeconds(animTime * 0.7f);

      this.EventPointsXGrp.SetActive(true);
      this.TimeLeftPointsGrp.SetActive(true);
      pos = this.TimeLeftPointsGrp.transform.localPosition;
      pos.x = 3000f;
      this.TimeLeftPointsGrp.transform.localPosition = pos;
      LeanTween.alpha(this.EventPointsXGrp, 1f, animTime).setFrom(0f).setUseEstimatedTime(true);
      LeanTween.alpha(this.TimeLeftPointsGrp, 1f, animTime).setFrom(0f).setUseEstimatedTime(true);
      LeanTween.moveLocalX(this.TimeLeftPointsGrp, 0f, animTime).setEase(LeanTweenType.easeOutQuad).setUseEstimatedTime(true);

      yield return new WaitForSeconds(animTime * 0.7f);

      this.TotalPointsTxt.gameObject.SetActive(true);
      LeanTween.alpha(this.TotalPointsTxt.gameObject, 1f, animTime).setFrom(0f).setUseEstimatedTime(true);

      yield return new WaitForSeconds(animTime * 1f);
    }

    // The collect button appears on both outcomes. On a loss it appears right after the delay,
    // with no points shown.
    this.collectButton.SetActive(true);
  }

  /// <summary>
  /// Regular-level presentation. On a win it refreshes goals, records the first completion and
  /// grants titan parts. It shows pilot cards with XP applied and, unless imidietly is set, waits
  /// and walks the titans to the door. It then opens the victory canvas, plays the badge or defeat
  /// text and sound, restores time, marks a first boss kill and enables collectButton.
  /// </summary>
  private IEnumerator PvE(bool win, bool imidietly)
  {
    // Battle tutorial 1 hides the pilot cards altogether.
    if (TutorialManager.instance.activeBattleTutorial == 1)
    {
      this.pilotsGrid.gameObject.SetActive(false);
    }
    if (win)
    {
      GoalsManager.instance.RefreshGoals();
      if (this.IsLevelCompletedForFirstTime)
      {
        PlayerManager.Instance.player.goals.PVE_Completed();
      }
      this.AddParts(this.ptp);
    }
    // Runs after AddParts. This is the only mode that passes true, so only regular levels apply
    // pilot XP here.
    this.ShowPilots(true);

    if (win)
    {
      if (!this.wasAutobattle)
      {
        CameraControl.instance.target = GridControl.instance.doorObject.transform;
        if (!CameraControl.instance.checkIfCameraAroundDoors(false))
        {
          // In tutorials the waits keep their full length even when sped up.
          yield return new WaitForSeconds(_speedUp && !TutorialManager.instance.active ? 0f : 0.2f);
        }
      }
    }

    if (!imidietly)
    {
      yield return new WaitForSeconds(this._speedUp && !TutorialManager.instance.active ? 0f : 1f);

      if (win)
      {
        if (TutorialManager.instance.active)
        {
          yield return new WaitForSeconds(0.5f);
        }
        // The default tut=false means no tutorial analytics and no automatic tutorial step.
        this.moveAllTitansToDoorEntrance();

        yield return new WaitForSeconds(this._speedUp && !TutorialManager.instance.active ? 0f : 3f);
      }
    }

    this._speedUpForTut = true;
    canvasVictory.SetActive(true);
    popupBack.SetActive(true);
    MegaManager.Instance.topBar.ShowResources();
    MegaManager.Instance.topBar.ShowPlayerInfo(false);
    if(TutorialManager.instance.activeBattleTutorial == 1){
      this.pilotsGrid.gameObject.SetActive(false);
    }else{
      LeanTween.move(pilotsGrid, pilotsGrid.anchoredPosition3D + Vector3.left * 3500f, 0.9f).setEase(LeanTweenType.easeOutCubic).onComplete = ()=>{
        rewardPilotShowed = true;
      };
    }


    if (!win)
    {
      textVictory.SetActive(true);
    }
    else
    {
      victoryBadge.SetActive(true);
      LeanTween.scale(victoryBadge.GetComponent<RectTransform>(), Vector3.one * 0.9150873f, 0.48f).setEase(LeanTweenType.easeOutElastic);
    }
    if (win)
    {
      SoundManager.instance.playSound(Sounds.SID_ENDPANEL_WIN);
    }
    else
    {
      SoundManager.instance.playSound(Sounds.SID_ENDPANEL_LOOSE);
    }
    if (win)
    {
      // win is true inside this block, so the wait depends only on _speedUp.
      yield return new WaitForSeconds(this._speedUp || !win ? 0f : 0.18f);
      victoryFX.SetActive(true);
    }

    // On a loss this wait is zero.
    yield return new WaitForSeconds(this._speedUp || !win ? 0f : 1f);

    this.timer.SetActive(false);
    this._speedUp = false;
    Time.timeScale = 1f;

    if (win)
    {
      if (GlobalVariables.ruinLevelGenerationData.isBoss)
      {
        // ManageFinishedLevel has already added the level, so on a first win it is
        // IsLevelCompletedForFirstTime that lets the boss kill be recorded. Replays do not record
        // it again.
        if (!PlayerManager.Instance.player.availablePveMaps[GlobalVariables.Map.PVE_MODE].ContainsKey(GlobalVariables.ruinLevelGenerationData.levelId) || this.IsLevelCompletedForFirstTime)
        {
          SingleMapController.WAS_BOSS_KILLED = GlobalVariables.ruinLevelGenerationData.bossId;
        }
      }
    }

    this.collectButton.SetActive(true);
    // Tutorial 1 hides the pilots label and advances by itself, without waiting for a tap.
    if (TutorialManager.instance.activeBattleTutorial == 1)
    {
      this.lblPilots.SetActive(false);
      StartCoroutine(this.GoToNextStep());
    }
  }

  /// <summary>
  /// PvP presentation. On a win the titans walk to the door first. Pilot cards are filled without
  /// applying XP, because PvP pilot XP is applied by UpdatePVPRewards or
  /// UpdateStatsAndSendPVPRewards. After the badge or defeat text it opens the trophy panel at 0
  /// and sets _animateTrophies, so LateUpdate counts the bet one trophy at a time.
  /// </summary>
  private IEnumerator PvP()
  {
    if (_win)
    {
      CameraControl.instance.target = GridControl.instance.doorObject.transform;
      if (!CameraControl.instance.checkIfCameraAroundDoors(false))
      {
        yield return new WaitForSeconds(this._speedUp &&  !TutorialManager.instance.active ? 0f : 0.2f);
      }
      this.moveAllTitansToDoorEntrance();
      yield return new WaitForSeconds(this._speedUp ? 0f : 3f);
    }

    this.ShowPilots(false);

    this._speedUpForTut = true;
    canvasVictory.SetActive(true);
    popupBack.SetActive(true);
    MegaManager.Instance.topBar.ShowResources();
    MegaManager.Instance.topBar.ShowPlayerInfo(false);
    LeanTween.move(this.pilotsGrid, this.pilotsGrid.anchoredPosition3D + Vector3.left * 3500f, 0.9f).setEase(LeanTweenType.easeOutCubic);

    if (this._win)
    {
      victoryBadge.SetActive(true);
      LeanTween.scale(victoryBadge.GetComponent<RectTransform>(), Vector3.one * 0.9150873f, 0.48f).setEase(LeanTweenType.easeOutElastic);
      SoundManager.instance.playSound(Sounds.SID_ENDPANEL_WIN);
      yield return new WaitForSeconds(this._speedUp ? 0f : 0.18f);
      this.victoryFX.SetActive(true);
    }
    else
    {
      this.textVictory.SetActive(true);
      SoundManager.instance.playSound(Sounds.SID_ENDPANEL_LOOSE);
    }

    yield return new WaitForSeconds(this._speedUp ? 0f : 1f);

    this.timer.SetActive(false);
    this._speedUp = false;
    Time.timeScale = 1f;

    if (this._win)
    {
      // The localization id is chosen before the label is enabled, so the won or lost text is the
      // one shown.
      this.textTrofiezWon.localization_id = "tid_trofiez_won";
    }
    else
    {
      this.textTrofiezWon.localization_id = "tid_trofiez_loose";
    }
    this.textTrofiezWon.gameObject.SetActive(true);
    yield return new WaitForSeconds(this._speedUp ? 0f : 0.33f);
    this.middleTrfyyIcon.SetActive(true);
    this.middleTrofhyText.gameObject.SetActive(true);
    this.middleTrofhyText.text = "0";
    this.rankingTrophy.SetActive(true);
    this.mineTrohpies.text = PlayerManager.Instance.player.trophies.ToString("n0");
    if (!this._win)
    {
      // A loss shows the counted number in red with the down arrow, and a win shows the up arrow.
      this.middleTrofhyText.color = Color.red;
    }
    this.arrowUp.SetActive(this._win);
    this.arrowDown.SetActive(!this._win);
    this._animateTrophies = true;

    // Only real PvP wins, not self-defense tests, count toward the PvP win goal.
    if (!MegaManagerBattle.instance.isSelfDefenseTest)
    {
      if (_win)
      {
        PlayerManager.Instance.player.goals.PVP_WIN();
        GoalsManager.instance.RefreshGoals();
      }
    }

    this.collectButton.SetActive(true);
  }

  /// <summary>
  /// Builds the PvP result payload. t and u come from the PvP globals only on a win and otherwise
  /// stay at their defaults. Each titan adds its pilot name, its lower-cased class name, its power
  /// with pilot truncated to int, and its pilot's medals.
  /// </summary>
  public static PVPResultData CreatePVPResultData(List<GameObject> titans, bool win)
  {
    PVPResultData pvpResultData = new PVPResultData();
    if (win)
    {
      pvpResultData.t = GlobalVariables.PvP.T;
      pvpResultData.u = GlobalVariables.PvP.U;
    }

    for (int i = 0, iMax = titans.Count; i < iMax; ++i)
    {
      GameObject titan = titans[i];
      PVPTitanData pvpTitanData = new PVPTitanData();
      Titan titanClass = titan.GetComponent<ObjectID>().titanClass;
      pvpTitanData.pilot = titanClass.pilot.name;
      pvpTitanData.titanClass = titanClass.titanClass.ToString().ToLower();
      pvpTitanData.power = (int)titanClass.withPilotPower;
      pvpTitanData.medals = titanClass.pilot.medals;
      pvpResultData.titanData.Add(pvpTitanData);

      // total_power is set inside the loop, so it keeps its default when the titan list is empty.
      pvpResultData.total_power = PlayerManager.Instance.player.totalPower;
    }
    return pvpResultData;
  }

  /// <summary>
  /// Static form of the PvP reporting that reads everything from a stored PvPResults instead of the
  /// live scene. On a recorded win it applies pilot XP and expands the stolen artifacts. Except for
  /// alliance defense checks, it attaches the stolen items on a win, stores the local record, sends
  /// the end command and analytics, and clears the stored PvP data. StartCommandSent is reset in
  /// every case.
  /// </summary>
  public static void UpdateStatsAndSendPVPRewards(string battleId, List<PlayerTitanPart> stolenPiecesList, Dictionary<Artifact, int> stolenArtifactsDict, ConnectionManager.PvPResults results)
  {
    List<Artifact> stolenArtifacts = new List<Artifact>();
    if (GlobalVariables.PvP.HAS_WON_LAST_BATTLE)
    {
      List<PlayerPilot> alivePilots = results.alivePilots;

      int xpPerTitan = results.pilotsXp;

      SetPilotsXP(alivePilots, xpPerTitan);

      FillArtifacts(stolenArtifactsDict, stolenArtifacts);
    }

    if (GlobalVariables.PvP.EXIT_TARGET != PvPExitTarget.ALLIANCE)
    {
      Debug.Log("UpdateStatsAndSendPVPRewards::Send PVP End command...");

      PVPResultData pvpResultData = results.pvpResultsData;

      bool win = results.win;
      bool retreat = results.retreat;

      if (win)
      {
        pvpResultData.titanParts = stolenPiecesList;
        pvpResultData.artifacts = stolenArtifacts;
      }

      PlayerManager.Instance.player.AddLocalBattleResult(RANDOM_SEED_TS, ConnectionManager.userID, GlobalVariables.PvP.ENEMY_PLAYER.UID, pvpResultData);

      CommandManager.Instance.SendPVPEndCommand(battleId, GlobalVariables.PvP.ENEMY_USER_ID, results.pvpName, GlobalVariables.Statistics.TURRETS_DESTROYED_TOTAL, results.titansJson,
        results.statsJson, win, stolenPiecesList, retreat);

      // No titan list is available here, so analytics gets null titans together with the damaged
      // and destroyed counts kept in the stored results.
      AnalyticsManager.Instance.BattleEnd_PVP(win, GlobalVariables.TIME_TO_LOOSE <= 0f, GlobalVariables.TIME_TO_LOOSE, null, GetTurrentsPercentage(), 
        GlobalVariables.PvP.ENEMY_PLAYER.GetBuildingLevelByBuildingType(BuildingType.DEFENSE), PlayerManager.Instance.player.GetBuildingLevelByBuildingType(BuildingType.DEFENSE),
        GlobalVariables.PvP.T, GlobalVariables.PvP.U, GlobalVariables.PvP.PIECES, GlobalVariables.PvP.ARTIFACTS, 
        (win ? GlobalVariables.PvP.TROFIEZ_BET.win : GlobalVariables.PvP.TROFIEZ_BET.lose), results.damaged, results.destroyed);

      Utils.CleanStorePVP();
    }

    GlobalVariables.PvP.StartCommandSent = false;
  }

  /// <summary>
  /// Collects the pilots whose titan still has armor above zero and returns XP_EARNED split evenly
  /// among them, rounded. For example, 90 over 2 survivors gives 45.
  /// </summary>
  public static int CalculatePilotsXP(List<GameObject> titans, out List<PlayerPilot> alivePilots)
  {
    alivePilots = new List<PlayerPilot>();
    for (int i = 0, iMax = titans.Count; i < iMax; ++i)
    {
      GameObject titan = titans[i];
      if (titan.GetComponent<StatsControl>().armorSliderFromMyButton.value > 0f)
      {
        PlayerPilot pilot = titan.GetComponent<ObjectID>().titanClass.pilot;
        alivePilots.Add(pilot);
      }
    }
    return Mathf.RoundToInt((float)GlobalVariables.Statistics.XP_EARNED / (float)alivePilots.Count);
  }

  /// <summary>
  /// Gives every listed pilot the same XP amount through Utils.CalculatePilotAddedXp.
  /// </summary>
  private static void SetPilotsXP(List<PlayerPilot> pilots, int xp)
  {
    for (int i = 0, iMax = pilots.Count; i < iMax; ++i)
    {
      Utils.CalculatePilotAddedXp(pilots[i], xp);
    }
  }

  /// <summary>
  /// Expands artifact counts into repeated entries, so {A: 2, B: 1} appends A, A, B. Entries with a
  /// count of zero add nothing.
  /// </summary>
  private static void FillArtifacts(Dictionary<Artifact, int> stolenArtifactsDict, List<Artifact> toFill)
  {
    foreach (KeyValuePair<Artifact, int> pair in stolenArtifactsDict)
    {
      for (int index = 0, count = pair.Value; index < count; ++index)
      {
        toFill.Add(pair.Key);
      }
    }
  }

  /// <summary>
  /// Live-scene counterpart of the static reward update. On a win it gives surviving pilots their
  /// XP and keeps the stolen pieces and artifacts for SendPVPCommands and ShowRewardsNormal.
  /// </summary>
  public void UpdatePVPRewards(List<PlayerTitanPart> stolenPiecesList, Dictionary<Artifact, int> stolenArtifactsDict)
  {
    if (!GlobalVariables.PvP.HAS_WON_LAST_BATTLE)
    {
      return;
    }

    List<PlayerPilot> alivePilots;
    int xpPerTitan = CalculatePilotsXP(this._titans, out alivePilots);

    SetPilotsXP(alivePilots, xpPerTitan);

    // Both fields refer to the same list, and setting parts also blocks AddParts from building its
    // own list later.
    this.parts = this.stolenParts = stolenPiecesList;

    FillArtifacts(stolenArtifactsDict, this.stolenArtifacts);
  }

  /// <summary>
  /// Sends the PvP commands from the live scene; self-defense tests send nothing. A start command
  /// is sent first when none went out yet, then the end command with the result payload, and the
  /// stored PvP data is cleared.
  /// </summary>
  public void SendPVPCommands(string battleId)
  {
    if (MegaManagerBattle.instance.isSelfDefenseTest)
    {
      return;
    }
    if (!GlobalVariables.PvP.StartCommandSent)
    {
      List<Titan> titanClassList = new List<Titan>();
      foreach (GameObject titan in _titans)
      {
        titanClassList.Add(titan.GetComponent<ObjectID>().titanClass);
      }
      if (GlobalVariables.PvP.EXIT_TARGET != PvPExitTarget.ALLIANCE)
      {
        // When pvpName has no underscore, the enemy user id is sent with the whole name. Otherwise
        // its first two underscore-separated parts are sent, so a_b sends a and b.
        string[] separatedString = MegaManagerBattle.instance.pvpName.Split('_');
        if (separatedString.Length == 1)
          CommandManager.Instance.SendPVPStartCommand(GlobalVariables.PvP.ENEMY_USER_ID, separatedString[0], titanClassList);
        else
          CommandManager.Instance.SendPVPStartCommand(separatedString[0], separatedString[1], titanClassList);
      }
    }
    if (GlobalVariables.PvP.EXIT_TARGET != PvPExitTarget.ALLIANCE)
    {
      Debug.Log("SendPVPCommands::Send PVP End command...");

      PVPResultData pvpResultData = CreatePVPResultData(this._titans, this._win);

      if (this._win)
      {
        pvpResultData.titanParts = this.stolenParts;
        pvpResultData.artifacts = this.stolenArtifacts;
      }

      PlayerManager.Instance.player.AddLocalBattleResult(RANDOM_SEED_TS, ConnectionManager.userID, GlobalVariables.PvP.ENEMY_PLAYER.UID, pvpResultData);

      CommandManager.Instance.SendPVPEndCommand(battleId, GlobalVariables.PvP.ENEMY_USER_ID, MegaManagerBattle.instance.pvpName, GlobalVariables.Statistics.TURRETS_DESTROYED_TOTAL, Utils.Titans.GetTitansJson(this._titans),
        Utils.Titans.GetTitansStats(this._titans), this._win, this.stolenParts, this._fromReqatreatButton);

      AnalyticsManager.Instance.BattleEnd_PVP(this._win, GlobalVariables.TIME_TO_LOOSE <= 0f, GlobalVariables.TIME_TO_LOOSE, this._titans, GetTurrentsPercentage(), 
        GlobalVariables.PvP.ENEMY_PLAYER.GetBuildingLevelByBuildingType(BuildingType.DEFENSE), PlayerManager.Instance.player.GetBuildingLevelByBuildingType(BuildingType.DEFENSE),
        GlobalVariables.PvP.T, GlobalVariables.PvP.U, GlobalVariables.PvP.PIECES, GlobalVariables.PvP.ARTIFACTS, 
        (this._win ? GlobalVariables.PvP.TROFIEZ_BET.win : GlobalVariables.PvP.TROFIEZ_BET.lose), -1, -1);

      Utils.CleanStorePVP();
    }

    GlobalVariables.PvP.StartCommandSent = false;
  }

  public void ShowShop()
  {
    MegaManager.Instance.topBar.ShowShop();
  }

  /// <summary>
  /// Returns three reward flags: [0] first-time, [1] 100 percent, [2] replay. Losses, PvP and
  /// events get all false. A first win sets [0] and also [1] when it earned the medal. A replay win
  /// always sets [2] and sets [1] only when the medal was newly earned. The result must be read
  /// after ManageFinishedLevel has run.
  /// </summary>
  public bool[] GetTheRewardTypes()
  {
    bool[] TYPES = new bool[3];
    if (!this._win)
    {
      return TYPES;
    }
    if (!MegaManagerBattle.instance.isPvP && !MegaManagerBattle.instance.isPveEvent)
    {
      int BUILDING_MEDALS = this.GetMedals();
      // ManageFinishedLevel has already added the level on a first win, so
      // IsLevelCompletedForFirstTime is what keeps this branch true then.
      if (!PlayerManager.Instance.player.availablePveMaps[GlobalVariables.Map.PVE_MODE].ContainsKey(GlobalVariables.ruinLevelGenerationData.levelId) || this.IsLevelCompletedForFirstTime)
      {
        TYPES[0] = true;//first time
        if (BUILDING_MEDALS > 0)
        {
          TYPES[1] = true;
        }
      }
      else
      {
        // The stored count has already been raised, so on a replay it is
        // _medalWasJustAddedYouBatsrad that marks a newly earned medal.
        if (PlayerManager.Instance.player.availablePveMaps[GlobalVariables.Map.PVE_MODE][GlobalVariables.ruinLevelGenerationData.levelId] < BUILDING_MEDALS || this._medalWasJustAddedYouBatsrad)
        {
          TYPES[1] = true;//100%
        }
        TYPES[2] = true;//other
      }
    }
    return TYPES;
  }

  /// <summary>
  /// Passes the per-type destroyed-turret counts to the player's goals once, then refreshes the
  /// goals display. Self-defense tests are skipped.
  /// </summary>
  private void ApplyTurretsDestroyed()
  {
    if (MegaManagerBattle.instance.isSelfDefenseTest)
    {
      return;
    }
    if (this._turretsAdded)
    {
      return;
    }
    this._turretsAdded = true;
    PlayerManager.Instance.player.goals.TurretsDestroyed(GlobalVariables.Statistics.DESTROYED_TURRETS_BY_TYPE);
    foreach (KeyValuePair<string, int> pair in GlobalVariables.Statistics.DESTROYED_TURRETS_BY_TYPE)
    {
      GoalsManager.instance.RefreshGoals();
    }
  }

  /// <summary>
  /// On a first completion only, hands the current map's feature, section and defense-level
  /// permissions to the player so newly unlocked content is applied.
  /// </summary>
  public void UnlockThings()
  {
    this._uncloked = true;
    if (this._win && this.IsLevelCompletedForFirstTime)//first time
    {
      LevelGeneratorData currentMapData = GameDataManager.Instance.levelGeneratorData[GlobalVariables.Map.PVE_MODE][MegaManagerBattle.LEVEL_TYPE];
      PlayerManager.Instance.player.CheckUnlockedThings(currentMapData.FeaturePermission, currentMapData.SectionPermission, currentMapData.DefenseLevel);
    }
  }

  /// <summary>
  /// Runs finish once from the victory animation. The _called guard blocks repeated calls, and the
  /// _finished check skips the call if GoToNextStep already finished.
  /// </summary>
  public void CallAfterVictoryAnim()
  {
    if (this._called)
    {
      return;
    }
    this._called = true;
    if (!this._finished)
    {
      this.finish();
    }
  }

  /// <summary>
  /// For each titan whose pilot reports a skill to level up, it hides the titan and shows the
  /// newSkills slot at the same index. The slot gets the skill icon and the texts under
  /// tid_skill_&lt;id&gt;_name and _desc, and pops in with an elastic scale that ignores timeScale.
  /// </summary>
  private void UpdateSkills()
  {
    int i = 0;
    foreach (var t in this._titans)
    {
      string sID = t.GetComponent<ObjectID>().titanClass.pilot.CheckSkillsToLevelUp();
      if (sID != string.Empty)
      {
        t.SetActive(false);
        this.newSkills[i].gameObject.SetActive(true);
        // Get skill icon
        // Get skill title from localization thing
        // Get skill description ^^

        this.newSkills[i].
            Init(SharedImagesManagerEx.Instance.GetSkillIcon(sID),
            LocalizationManager.Instance.GetText(string.Format("tid_skill_{0}_name", sID)),
            LocalizationManager.Instance.GetText(string.Format("tid_skill_{0}_desc", sID))
            );
        iTween.ScaleFrom(this.newSkills[i].gameObject, iTween.Hash(new object[]{"scale", UnityEngine.Vector3.zero, "time", 0.7f, "easetype", iTween.EaseType.easeOutElastic, "ignoretimescale", true}));

      }
      i++;
    }
  }

  /// <summary>
  /// Final bookkeeping, reached from the last GoToNextStep or CallAfterVictoryAnim. It restores
  /// time, shows new skills only on non-tutorial wins, and reports destroyed turrets.
  /// </summary>
  private void finish()
  {
    this._finished = true;
    Time.timeScale = 1f;
    this._speedUp = false;
    if (!TutorialManager.instance.active)
    {
      if (_win)
      {
        this.UpdateSkills();
      }
    }
    this.ApplyTurretsDestroyed();
  }

  /// <summary>
  /// Scales the current armor of every titan by multiplier; for example, 800 times 0.5 gives 400.
  /// Titans left at zero or below play their death. Nothing is scaled when prepareTitansArray
  /// reports that the tutorial autorepair already applied.
  /// </summary>
  public void AssignArmor(float multiplier)
  {
    bool b = this.prepareTitansArray(false);
    if (!b)
    {
      foreach (var t in this._titans)
      {
        var sc = t.GetComponent<StatsControl>();
        sc.SetArmor(sc.getCurrentArmor() * multiplier);
        if (sc.getCurrentArmor() <= 0f)
        {
          t.GetComponent<TitansAnimationBase>().PlayDie();
        }
      }
    }
  }

  /// <summary>
  /// Grants titan parts for a regular-level win once; a non-null parts list means this already ran.
  /// Tutorials, PvP and events get an empty list. Boss levels grant ptp plus every extra piece on
  /// each win.
  /// </summary>
  private void AddParts(PlayerTitanPart ptp)
  {
    if (this.parts != null)
    {
      return;
    }
    this.parts = new List<PlayerTitanPart>();
    if (!TutorialManager.instance.active)
    {
      if (!MegaManagerBattle.instance.isPvP && !MegaManagerBattle.instance.isPveEvent && GlobalVariables.ruinLevelGenerationData.isBoss && ptp != null)
      {
        PlayerTitanPart part = ptp;
        bool pieceRepeated = false;
        // Each part goes to the player inventory before it is listed for display.
        PlayerManager.Instance.player.AddTitanPart(part, ref pieceRepeated);
        this.parts.Add(part);

        if (GlobalVariables.ruinLevelGenerationData.piecesRewards != null)
        {
          foreach (SimpleJSON.JSONNode t in GlobalVariables.ruinLevelGenerationData.piecesRewards)
          {
            PlayerTitanPart p = RandomPartCreator.GetDefinedTitanPartBoss(t.AsObject);
            pieceRepeated = false;
            PlayerManager.Instance.player.AddTitanPart(p, ref pieceRepeated);
            this.parts.Add(p);
          }
        }
      }
      else if (!MegaManagerBattle.instance.isPvP && !MegaManagerBattle.instance.isPveEvent && GlobalVariables.ruinLevelGenerationData.pieceReward != null && (!PlayerManager.Instance.player.availablePveMaps[PVEMode.NORMAL].ContainsKey(GlobalVariables.ruinLevelGenerationData.levelId) || this.IsLevelCompletedForFirstTime))
      {
        // Non-boss levels grant their defined pieceReward and any extra pieces only on a first
        // completion, as checked against the NORMAL map list.
        PlayerTitanPart part = RandomPartCreator.GetDefinedTitanPartBoss(GlobalVariables.ruinLevelGenerationData.pieceReward);
        bool pieceRepeated = false;
        PlayerManager.Instance.player.AddTitanPart(part, ref pieceRepeated);
        this.parts.Add(part);

        if (GlobalVariables.ruinLevelGenerationData.piecesRewards != null)
        {
          foreach (SimpleJSON.JSONNode t in GlobalVariables.ruinLevelGenerationData.piecesRewards)
          {

            PlayerTitanPart p = RandomPartCreator.GetDefinedTitanPartBoss(t.AsObject);
            pieceRepeated = false;
            PlayerManager.Instance.player.AddTitanPart(p, ref pieceRepeated);
            this.parts.Add(p);
          }
        }
      }
    }
  }

  /// <summary>
  /// Builds _titans once from the battle. With autobattle the titan-button titans come first, then
  /// the deployed titans still on the grid, then the deployed titans already destroyed, and every
  /// one gets the end-screen shader. On a first completion of a level listed under
  /// battle_tutorials_autorepair, each titan's armor is restored to full and true is returned.
  /// destroyParticles also strips the particle systems on every call.
  /// </summary>
  private bool prepareTitansArray(bool destroyParticles = false)
  {

    bool channelTutorial = false;
    bool shouldBeBonusTitanizator = (!MegaManagerBattle.instance.isPvP && !MegaManagerBattle.instance.isPveEvent &&
                                                     (!PlayerManager.Instance.player.availablePveMaps[PVEMode.NORMAL].ContainsKey(GlobalVariables.ruinLevelGenerationData.levelId) ||
                                                        this.IsLevelCompletedForFirstTime));

    if (this._titans == null)
    {
      this._titans = new List<GameObject>();
      if (this.wasAutobattle)
      {
        for (int i = 0, n = UITitanButton.ALL_TITAN_BUTTONS.Count; i < n; i++)
        {
          UITitanButton tB = UITitanButton.ALL_TITAN_BUTTONS[i];
          if (tB.myTitan != null)
          {
            _titans.Add(tB.myTitan);
          }
        }
      }
      for (int i = 0, n = ObjectCreationManager.ALL_TITANS_ON_GRID.Count; i < n; i++)
      {
        BattleObject t = ObjectCreationManager.ALL_TITANS_ON_GRID[i];
        if (t.titansPilotComponent.myTitanButton != null && t.titansPilotComponent.myTitanButton.titanDeployed)
        {
          this._titans.Add(t.obj);
          // The autorepair level list is read for every titan. A match restores full armor on the
          // titan and on its button's display.
          SimpleJSON.JSONArray ids = GameDataManager.Instance.tutorialConsts["battle_tutorials_autorepair"].AsArray;
          if (!MegaManagerBattle.instance.isPvP && !MegaManagerBattle.instance.isPveEvent && shouldBeBonusTitanizator &&
                       ids.Contains(GlobalVariables.ruinLevelGenerationData.levelId.ToString()))
          {
            channelTutorial = true;
            SetStatsControlMaxValues(t.titansPilotComponent);
          }
        }
      }
      // Destroyed titans are included so they also get pilot cards and count in the analytics.
      for (int i = 0, n = ObjectCreationManager.ALL_DESTROYED_TITANS.Count; i < n; i++)
      {
        GameObject t = ObjectCreationManager.ALL_DESTROYED_TITANS[i];
        TitansPilotComponent tpc = t.GetComponent<TitansPilotComponent>();
        if (tpc.myTitanButton != null && tpc.myTitanButton.titanDeployed)
        {
          this._titans.Add(t);
          SimpleJSON.JSONArray ids = GameDataManager.Instance.tutorialConsts["battle_tutorials_autorepair"].AsArray;
          Debug.Log(ids);
          Debug.Log(TutorialManager.instance.activeBattleTutorial);
          if (!MegaManagerBattle.instance.isPvP && !MegaManagerBattle.instance.isPveEvent && shouldBeBonusTitanizator &&
                       ids.Contains(GlobalVariables.ruinLevelGenerationData.levelId.ToString()))
          {
            channelTutorial = true;
            SetStatsControlMaxValues(tpc);
          }
        }
      }
      for (int i = 0, n = this._titans.Count; i < n; i++)
      {
        var t = this._titans[i];
        Utils.SetTitanShader(t.transform, EffectsManager.instance.titansShaderEndScreen);
      }
    }
    // Particle emission is turned off before each particle object is destroyed.
    if (destroyParticles)
    {
      for (int i = 0, n = this._titans.Count; i < n; i++)
      {
        GameObject t = this._titans[i];
        ParticleSystem[] pss = t.transform.GetComponentsInChildren<ParticleSystem>();
        for (int j = 0, k = pss.Length; j < k; j++)
        {
          ParticleSystem ps = pss[j];
          ParticlesHelper.SetEmissionEnabled(ps, false);
          Destroy(ps.gameObject);
        }
      }
    }

    return channelTutorial;
  }

  /// <summary>
  /// Restores the titan to full armor and copies that value to its button's stats, with the slider
  /// full. ShowPilots and CalculatePilotsXP then count the titan as a survivor.
  /// </summary>
  private static void SetStatsControlMaxValues(TitansPilotComponent tpc)
  {
    StatsControl statsControl = tpc.GetComponent<StatsControl>();

    statsControl.SetMaxArmor();

    StatsControl buttonSatsControl = tpc.myTitanButton.myTitanStatsControl;

    buttonSatsControl.armor = statsControl.getCurrentArmor();

    buttonSatsControl.armorSlider.normalizedValue = 1f;
  }

  /// <summary>
  /// Moves every defense whose object still exists to (1000, 1000, 1000), except defenses whose
  /// myID is 7.
  /// </summary>
  private void RemoveDefenses()
  {
    foreach (BattleObject defense in ObjectCreationManager.ALL_DEFENSES)
    {
      if (defense != null)
      {
        if (defense.obj != null)
        {
          if (defense.objectId.myID != 7)
            defense.transform.position = Vector3.one * 1000f;
        }
      }
    }
  }

  /// <summary>
  /// First table of a 100 percent win. It slides in, credits the FOR_100_PERCENT t and u through
  /// AddResources, and shows cards for XP, t, u and the forge packages. The XP itself is added
  /// later by ManagePlayerXp, and the packages were granted in PrepareEndSequence. collectButton
  /// returns after 1 s.
  /// </summary>
  private IEnumerator ShowRewards100Percent()
  {
    this.fullRewardTable.gameObject.SetActive(true);
    fullRewardTable.anchoredPosition3D += Vector3.right * 3500f;
    LeanTween.move(fullRewardTable, fullRewardTable.anchoredPosition3D + Vector3.left * 3500f, 0.9f).setEase(LeanTweenType.easeOutCubic);
    MapRewards lvlRewards = GameDataManager.Instance.mapRewardsData[MapRewardsType.FOR_100_PERCENT][GlobalVariables.ruinLevelGenerationData.levelId];
    int toAddXp = lvlRewards.player_xp;
    int t = lvlRewards.t;
    int u = lvlRewards.u;
    List<KeyValuePair<int, int>> packages = lvlRewards.forge_packages;
    this.AddResources(t, u);
    SharedEffectsManager fxMngr = SharedEffectsManager.Instance;
    TopBarController topBar = MegaManager.Instance.topBar;

    if (toAddXp > 0)
    {
      // The template's parent is cloned and placed under the grandparent with the parent's local
      // scale, rotation and position, so the clone sits where the template sits.
      GameObject xpCard = ObjectsInstantiator.LoadObject(this.xpFullCard.transform.parent.gameObject);
      xpCard.transform.SetParent(this.xpFullCard.transform.parent.parent);
      xpCard.transform.localScale = this.xpFullCard.transform.parent.localScale;
      xpCard.transform.localRotation = this.xpFullCard.transform.parent.localRotation;
      xpCard.transform.localPosition = this.xpFullCard.transform.parent.localPosition;
      xpCard.SetActive(true);
      // Callback chain: when the card finishes, a trail flies to the top bar's XP bar, and when it
      // lands the bar animates.
      xpCard.transform.Find("FullXpCard").GetComponent<FullXpCard>().Init(toAddXp, true, 0.5f, 0.5f, () =>
      {
        CreateResourceTrailFx(fxMngr.xpTrailFx, xpCard.transform, topBar.newXPBar.transform, true, () =>
        {
          MegaManager.Instance.topBar.AnimateXP(0);
        });
      });
    }

    if (t > 0)
    {
      GameObject re = ObjectsInstantiator.LoadObject(this.resources.transform.parent.gameObject);
      re.transform.SetParent(resources.transform.parent.parent);
      re.transform.localScale = resources.transform.parent.localScale;
      re.transform.localRotation = resources.transform.parent.localRotation;
      re.transform.localPosition = resources.transform.parent.localPosition;
      re.SetActive(true);
      re.transform.Find("FullResources").GetComponent<FullResourcesCard>().Init(t, 0, 0, true, 0.5f, 0.5f, () =>
      {
        CreateResourceTrailFx(fxMngr.titaniumTrailFx, re.transform, topBar.lblTitanium.transform, true, () =>
        {
          // When the trail lands, a shine spawns on the top-bar label and lasts ShineLifeTime, and
          // the top bar refreshes.
          Destroy(CreateFx(fxMngr.titaniumShineFx, topBar.lblTitanium.transform), ShineLifeTime);
          topBar.UpdateTopBar();
        });
      });
    }

    if (u > 0)
    {
      GameObject re = ObjectsInstantiator.LoadObject(this.resources.transform.parent.gameObject);
      re.transform.SetParent(resources.transform.parent.parent);
      re.transform.localScale = resources.transform.parent.localScale;
      re.transform.localRotation = resources.transform.parent.localRotation;
      re.transform.localPosition = resources.transform.parent.localPosition;
      re.SetActive(true);
      re.transform.Find("FullResources").GetComponent<FullResourcesCard>().Init(0, u, 0, true, 0.5f, 0.5f, () =>
      {
        CreateResourceTrailFx(fxMngr.uraniumTrailFx, re.transform, topBar.lblUranium.transform, true, () =>
        {
          Destroy(CreateFx(fxMngr.uraniumShineFx, topBar.lblUranium.transform), ShineLifeTime);
          topBar.UpdateTopBar();
        });
      });
    }

    foreach (KeyValuePair<int, int> pair in packages)
    {
      GameObject re = ObjectsInstantiator.LoadObject(this.forge.transform.parent.gameObject);
      re.transform.SetParent(forge.transform.parent.parent);
      re.transform.localScale = this.forge.transform.parent.localScale;
      re.transform.localRotation = forge.transform.parent.localRotation;
      re.transform.localPosition = forge.transform.parent.localPosition;
      re.SetActive(true);
      re.transform.Find("ForgeCard").GetComponent<MapForgeReward>().Init(pair.Key, pair.Value, true);
    }
    yield return new WaitForSeconds(1f);
    this.collectButton.SetActive(true);
  }

  /// <summary>
  /// Starts the level-up screen for aMuch levels gained. It hides the victory and turret texts,
  /// slides any reward tables out left, fades in the background and starts the wing animation. From
  /// there callbacks lead on to ShowResources.
  /// </summary>
  private IEnumerator ShowLevelUpRewards(int aMuch)
  {
    SoundManager.instance.playSound(Sounds.SID_EQUIP_PIECE);
    // Kept so the previous level's row can be read as playerXp[Level - much].
    this.much = aMuch;
    lblCongrats.gameObject.SetActive(false);
    this.lblLvlUpLevel.text = PlayerManager.Instance.player.Level.ToString();
    this.victoryBadge.SetActive(false);
    this.textVictory.gameObject.SetActive(false);
    this.rootLvlUpRewards.SetActive(false);
    this.rootLvlUpForges.SetActive(false);
    this.textTurretsDestroyed.gameObject.SetActive(false);
    this.textTurretsDestoryedNumber.gameObject.SetActive(false);
    if (this.rewardShowed)
    {
      LeanTween.move(this.normalRewardTable, this.normalRewardTable.anchoredPosition3D + Vector3.left * 3500f, 0.9f).setEase(LeanTweenType.easeOutCubic).onComplete = () =>
      {
        this.normalRewardTable.gameObject.SetActive(false);
      };
      if (this.fullRewardTable.gameObject.activeSelf)
      {
        LeanTween.move(this.fullRewardTable, this.fullRewardTable.anchoredPosition3D + Vector3.left * 3500f, 0.9f).setEase(LeanTweenType.easeOutCubic).onComplete = () =>
        {
          this.fullRewardTable.gameObject.SetActive(false);
        };
      }
    }
    rootLvlUp.gameObject.SetActive(false);
    bgLevelUp.gameObject.SetActive(true);
    StartCoroutine(this.bgLevelUp.StartFade(0.6f, 0, 1f / this.t1));
    this.LevelUpStart();

    yield return null;
  }

  /// <summary>
  /// Glow and wings start at quarter scale on the central wing point and grow to 1.5 over t1 with
  /// an exponential ease. The wings' completion triggers LevelUpShown.
  /// </summary>
  private void LevelUpStart()
  {
    this.glowLevelUp.transform.localScale = Vector3.one * 0.25f;
    this.glowLevelUp.transform.position = this.centralWingTransform.position;
    this.glowLevelUp.gameObject.SetActive(true);
    LeanTween.scale(glowLevelUp, Vector3.one * 1.5f, t1).setEase(LeanTweenType.easeInExpo);

    this.lvlUpWings.transform.localScale = Vector3.one * 0.25f;
    this.lvlUpWings.transform.position = this.centralWingTransform.position;
    this.lvlUpWings.gameObject.SetActive(true);
    LeanTween.scale(lvlUpWings, Vector3.one * 1.5f, t1)
        .setEase(LeanTweenType.easeInExpo)
        .setOnComplete(LevelUpShown);
  }

  /// <summary>
  /// Starts the background and glow fades with t1 and t2 timing. Stamp runs when the glow fader
  /// completes.
  /// </summary>
  private void LevelUpShown()
  {
    StartCoroutine(this.bgLevelUp.StartFade(0f, 0.6f, 1f / this.t1, this.t2));
    StartCoroutine(this.glowLevelUp.GetComponent<CanvasGroupFader>().StartFade(0,1,1f/this.t1, this.t2, Stamp));
  }

  /// <summary>
  /// Wings shrink to 0.75 and move to afterWingTrasform over 0.25 s. Stamped runs when the shrink
  /// ends.
  /// </summary>
  private void Stamp()
  {
    LeanTween.scale(lvlUpWings, Vector3.one * 0.75f, 0.25f).setEase(LeanTweenType.easeInExpo).setOnComplete(Stamped);
    LeanTween.move(lvlUpWings, afterWingTrasform.position, 0.25f).setEase(LeanTweenType.easeInExpo);
  }

  private void Stamped()
  {
    this.ShowResources();
    this.lblCongrats.gameObject.SetActive(true);
  }

  /// <summary>
  /// Credits the new level's resources at once, one AddResources call per t, u or c entry with the
  /// level_up_reward section. Each matching card is set up with a trail to its top-bar label. The
  /// panel slides from Hidden to Center, or, when the level lists no resources, the rewards step
  /// starts directly.
  /// </summary>
  private void ShowResources()
  {
    Debug.Log("ShowResources");
    this.rootLvlUp.gameObject.SetActive(true);
    PlayerLevel pl = GameDataManager.Instance.playerXp[PlayerManager.Instance.player.Level];
    PlayerLevel plPrevious = GameDataManager.Instance.playerXp[PlayerManager.Instance.player.Level - this.much];
    int u = 0;
    int t = 0;
    int c = 0;

    SharedEffectsManager fxMngr = SharedEffectsManager.Instance;
    TopBarController topBar = MegaManager.Instance.topBar;
    bool somethingLvled = false;
    foreach (KeyValuePair<string, SimpleJSON.JSONNode> pair in pl.resources)
    {
      if (pair.Key == "t")
      {
        t = pair.Value.AsInt;

        PlayerManager.Instance.player.AddResources(t, 0, 0, false, "level_up_reward", "levelup", false);
        lvlUpTitanium.Init(t, u, c, true, 0.5f, 0.5f, () =>
        {
          CreateResourceTrailFx(fxMngr.titaniumTrailFx, lvlUpTitanium.transform, topBar.lblTitanium.transform, true, () =>
          {
            Destroy(CreateFx(fxMngr.titaniumShineFx, topBar.lblTitanium.transform), ShineLifeTime);
            topBar.UpdateTopBar();
          });
        });
      }
      else if (pair.Key == "u")
      {
        u = pair.Value.AsInt;

        PlayerManager.Instance.player.AddResources(0, u, 0, false, "level_up_reward", "levelup", false);
        lvlUpUranium.Init(t, u, c, true, 0.5f, 0.5f, () =>
        {
          CreateResourceTrailFx(fxMngr.uraniumTrailFx, lvlUpUranium.transform, topBar.lblUranium.transform, true, () =>
          {
            Destroy(CreateFx(fxMngr.uraniumShineFx, topBar.lblUranium.transform), ShineLifeTime);
            topBar.UpdateTopBar();
          });
        });

      }
      else if (pair.Key == "c")
      {
        c = pair.Value.AsInt;
        PlayerManager.Instance.player.AddResources(0, 0, c, false, "level_up_reward", "levelup", false);
        lvlUpCredits.Init(t, u, c, true, 0.5f, 0.5f, () =>
        {
          CreateResourceTrailFx(fxMngr.creditsTrailFx, lvlUpCredits.transform, topBar.lblCredits.transform, false, () =>
          {
            Destroy(CreateFx(fxMngr.creditsShineFx, topBar.lblCredits.transform), ShineLifeTime);
            topBar.UpdateTopBar();
          });
        });
      }
      // Any entry, including a key other than t, u or c, counts as something to show.
      somethingLvled = true;
    }
    lvlUpUranium.gameObject.SetActive(u > 0);
    lvlUpTitanium.gameObject.SetActive(t > 0);
    lvlUpCredits.gameObject.SetActive(c > 0);
    this.rootLvlUpResources.SetActive(somethingLvled);
    // With this set and lvlUpRewardsShown still false, the next tap in GoToNextStep opens
    // ShowLevelUpRewards(bool).
    this.lvlUpResourcesShown = true;
    if (somethingLvled)
    {
      rootLvlUpResources.transform.position = transformLevelUpPanelHidden.position;
      LeanTween.move(rootLvlUpResources, transformLevelUpPanelCenter.position, 0.9f).setEase(LeanTweenType.easeOutCubic).setOnComplete(LevelUpResourcesMoved);
    }
    else
    {
      StartCoroutine(this.ShowLevelUpRewards(false));
    }
  }

  /// <summary>
  /// Completion callback for each level-up panel slide. It re-enables collectButton once the panel
  /// is in place.
  /// </summary>
  private void LevelUpResourcesMoved()
  {
    this.collectButton.SetActive(true);
  }

  /// <summary>
  /// Spawns the trail at the start transform's canvas position and tweens it to the target's canvas
  /// position over ResourcesAnimTime. On arrival it destroys the trail and runs the optional
  /// callback. The skills sound plays first when asked for.
  /// </summary>
  private void CreateResourceTrailFx(GameObject trailPrefab, Transform initialPosTr, Transform finalPosTr, bool triggerSound, System.Action callback = null)
  {
    if (triggerSound)
    {
      SoundManager.instance.playSound(Sounds.SID_SKILLS);
    }
    GameObject fx = this.CreateFx(trailPrefab, initialPosTr);
    LeanTween.moveLocal(fx, GetPosInCanvas(finalPosTr.position), this.ResourcesAnimTime).setEase(LeanTweenType.easeInOutExpo).setOnComplete(() =>
    {
      Destroy(fx);
      if (callback != null)
      {
        callback();
      }
    });
  }

  /// <summary>
  /// Clones the effect under the victory canvas with worldPositionStays false. It is placed at the
  /// mapped canvas position with zero rotation and unit scale.
  /// </summary>
  private GameObject CreateFx(GameObject prefab, Transform posTr)
  {
    GameObject fx = ObjectsInstantiator.LoadObject(prefab);
    Transform fxTr = fx.transform;
    fxTr.SetParent(this.canvasVictory.transform, false);
    fxTr.localPosition = GetPosInCanvas(posTr.position);
    fxTr.localEulerAngles = Vector3.zero;
    fxTr.localScale = Vector3.one;
    return fx;
  }

  /// <summary>
  /// Maps a world position to local coordinates on the victory canvas. The viewport coordinate from
  /// 0 to 1 becomes -1 to 1, then is scaled by half the panel size. On a 1920 by 1080 panel,
  /// viewport (0.75, 0.5) becomes (480, 0). The result treats the canvas's local origin as the
  /// screen centre.
  /// </summary>
  private Vector3 GetPosInCanvas(Vector3 posInWorld)
  {
    if (this._cam == null)
    {
      this._cam = Camera.main;
      Rect rect = (this.victoryScreenPanel.transform as RectTransform).rect;
      this._halfPanelSize = new Vector2(rect.width, rect.height) * 0.5f;
    }
    Vector3 posInViewport = this._cam.WorldToViewportPoint(posInWorld);
    posInViewport = new Vector3(Mathf.Lerp(-1f, 1f, posInViewport.x), Mathf.Lerp(-1f, 1f, posInViewport.y), 0f);
    return new Vector3(posInViewport.x * this._halfPanelSize.x, posInViewport.y * this._halfPanelSize.y, 0f);
  }
  public void HideLevelUpResources()
  {
    this.rootLvlUpResources.gameObject.SetActive(false);
  }

  /// <summary>
  /// Second level-up panel, opened by a tap or when no resources were shown. It slides the resource
  /// panel away and grants speedups. It unlocks autobattle when its bit changed between the
  /// previous and the new level, and shows forge cards. Either panel re-enables collectButton; with
  /// neither, it advances at once. It then sends the level-up command, checks achievements and
  /// records level-up offers for the new level.
  /// </summary>
  private IEnumerator ShowLevelUpRewards(bool resourcesShown)
  {
    SoundManager.instance.playSound(Sounds.SID_BIG_DOOR_IMPACT);
    if (this.rootLvlUpResources.activeSelf)
    {
      LeanTween.move(this.rootLvlUpResources, this.transformLevelUpPanelShown.position, 0.9f).setEase(LeanTweenType.easeOutCubic).setOnComplete(this.HideLevelUpResources);
    }
    this.lvlUpRewardsShown = true;
    bool hasSomething = false;
    PlayerLevel pl = GameDataManager.Instance.playerXp[PlayerManager.Instance.player.Level];
    PlayerLevel plPrevious = GameDataManager.Instance.playerXp[PlayerManager.Instance.player.Level - this.much];

    // building
    this.lvlUpBuilding.gameObject.SetActive(false);

    // unlock
    this.lvlUpUnlock.gameObject.SetActive(false);

    // speedup
    this.lvlUpSpeedup.gameObject.SetActive(false);
    // Each speedup entry's key is parsed as the speedup type and granted at once. The single
    // lvlUpSpeedup card is re-initialized for every entry.
    foreach (KeyValuePair<string, SimpleJSON.JSONNode> pair in pl.speedUps)
    {
      if (!this.rootLvlUpRewards.activeSelf)
      {
        this.rootLvlUpRewards.gameObject.SetActive(true);
      }
      int type = int.Parse(pair.Key);
      PlayerManager.Instance.player.AddSpeedUp(type, pair.Value.AsInt);
      this.lvlUpSpeedup.gameObject.SetActive(true);
      this.lvlUpSpeedup.Init(type, pair.Value.AsInt, true, 0.5f, 0.5f);
      hasSomething = true;
    }

    // The autobattle bit position from unlocksBitValues is reduced by 1 before IsBitSet. The
    // unlock applies when that bit is clear at the new level and set at the level before the gain.
    if (!Tools.IsBitSet(pl.unlock, GameDataManager.Instance.unlocksBitValues["autobattle"] - 1) && Tools.IsBitSet(plPrevious.unlock, GameDataManager.Instance.unlocksBitValues["autobattle"] - 1))
    {
      if (!this.rootLvlUpRewards.activeSelf)
      {
        this.rootLvlUpRewards.gameObject.SetActive(true);
      }
      this.lvlUpUnlock.gameObject.SetActive(true);
      this.lvlUpUnlock.Init("autobattle", true, 0.5f, 0.5f);
      PlayerManager.Instance.player.autoBattleUnlocked = true;
      hasSomething = true;
    }

    bool hasForges = false;
    int iForge = 1;
    foreach (KeyValuePair<string, SimpleJSON.JSONNode> pair in pl.forge)
    {
      if (!this.rootLvlUpForges.activeSelf)
      {
        this.rootLvlUpForges.gameObject.SetActive(true);
      }
      // Forge cards clone lvlUpForgeCard itself, not its parent, under the template's parent with
      // its local transform. Each card shows the package key parsed as an int and its count.
      GameObject re = ObjectsInstantiator.LoadObject(this.lvlUpForgeCard.gameObject);
      re.transform.SetParent(this.lvlUpForgeCard.transform.parent);
      re.transform.localScale = this.lvlUpForgeCard.transform.localScale;
      re.transform.localRotation = this.lvlUpForgeCard.transform.localRotation;
      re.transform.localPosition = this.lvlUpForgeCard.transform.localPosition;
      re.SetActive(true);
      re.GetComponent<MapForgeReward>().Init(int.Parse(pair.Key), pair.Value.AsInt, true);
      hasForges = true;
    }

    if (hasSomething)
    {
      this.rootLvlUpRewards.transform.position = this.transformLevelUpPanelHidden.position;
      LeanTween.move(this.rootLvlUpRewards, this.transformLevelUpPanelCenter.position, 0.9f).setEase(LeanTweenType.easeOutCubic).setOnComplete(LevelUpResourcesMoved);
    }

    if (hasForges)
    {
      this.rootLvlUpForges.transform.position = this.transformLevelUpPanelHidden.position;
      LeanTween.move(this.rootLvlUpForges, this.transformLevelUpPanelCenter.position, 0.9f).setEase(LeanTweenType.easeOutCubic).setOnComplete(LevelUpResourcesMoved);
    }

    // With nothing to show, it advances on its own. lvlUpRewardsShown is already set, so
    // GoToNextStep presses the home button.
    if (!hasSomething && !hasForges)
    {
      StartCoroutine(this.GoToNextStep());
    }

    string[] playerLeagueUids = { };
    CommandManager.Instance.SendPlayerLevelUpCommand(playerLeagueUids);

    PlayerManager.Instance.player.goals.CheckPlayerLevelAchievement();
    int lvl = PlayerManager.Instance.player.Level;
    // Every PLAYER_LEVEL_UP offer whose level equals the new level is added to the player's
    // offers, keyed by that level and stamped with the current timestamp.
    foreach (KeyValuePair<string, SimpleJSON.JSONClass> offer in GameDataManager.Instance.offers[OfferTypes.PLAYER_LEVEL_UP])
    {
      if (offer.Value["level"].AsInt == lvl)
      {
        PlayerManager.Instance.player.offers[OfferTypes.PLAYER_LEVEL_UP].Add(lvl.ToString(), Utils.GetTimestamp());
      }
    }
    yield return null;
  }

  /// <summary>
  /// Credits t and u only on a win, after Tools.CheckIfAddResources may adjust both by ref using
  /// the main base level. The section label becomes pve_12 or autobattle_12 for level 12 and pvp
  /// for every non-regular battle.
  /// </summary>
  private void AddResources(int t, int u)
  {
    if (this._win)
    {
      //Level Up reducer
      Tools.CheckIfAddResources(ref t, ref u, PlayerManager.Instance.player.GetBuildingLevelByBuildingType(BuildingType.MAIN_BASE));

      string section = string.Empty;
      string operation = string.Empty;
      if (!MegaManagerBattle.instance.isPvP && !MegaManagerBattle.instance.isPveEvent)
      {
        if (instance.wasAutobattle)
        {
          section = "autobattle_" + GlobalVariables.ruinLevelGenerationData.levelId;
          operation = "autobattle";
        }
        else
        {
          section = "pve_" + GlobalVariables.ruinLevelGenerationData.levelId;
          operation = "pve";
        }
      }
      else
      {
        section = "pvp";
        operation = "pvp";

      }

      PlayerManager.Instance.player.AddResources(t, u, 0, false, section, operation, false);
    }
  }
  /// <summary>
  /// Normal reward table. For PvP it shows t and u from the PvP globals (zero in self-defense
  /// tests) and, on wins, the trophy-based forge rewards plus the stolen pieces and artifacts. For
  /// regular levels it credits and shows the first-time or replay amounts. It can open the
  /// second-pilot tutorial popup and brings collectButton back after 1 s.
  /// </summary>
  private IEnumerator ShowRewardsNormal()
  {
    float animTime = 0.9f;
    bool[] rewardsTypes = this.GetTheRewardTypes();
    this.normalRewardTable.gameObject.SetActive(true);
    normalRewardTable.anchoredPosition3D += Vector3.right * 3500f;
    LeanTween.move(this.normalRewardTable, this.normalRewardTable.anchoredPosition3D + Vector3.left * 3500f, animTime).setEase(LeanTweenType.easeOutCubic);
    if (this.fullRewardTable.gameObject.activeSelf)
    {
      LeanTween.move(this.fullRewardTable, this.fullRewardTable.anchoredPosition3D + Vector3.left * 3500f, animTime).setEase(LeanTweenType.easeOutCubic).onComplete = () =>
      {
        this.fullRewardTable.gameObject.SetActive(false);
      };
    }

    int toAddXp = 0;
    int t = 0;
    int u = 0;
    List<KeyValuePair<int, int>> packages = new List<KeyValuePair<int, int>>();

    if (MegaManagerBattle.instance.isPvP)
    {
      t = GlobalVariables.PvP.T;
      u = GlobalVariables.PvP.U;
      if (MegaManagerBattle.instance.isSelfDefenseTest)
      {
        t = 0;
        u = 0;
      }

      if (_win)
      {
        packages.AddRange(PlayerManager.Instance.player.GetPvpForgeRewards(PlayerManager.Instance.player.trophies));
      }
    }
    else if (!MegaManagerBattle.instance.isPveEvent)
    {
      MapRewards lvlRewardsFirst = GameDataManager.Instance.mapRewardsData[MapRewardsType.FIRST_TIME][GlobalVariables.ruinLevelGenerationData.levelId];
      MapRewards lvlRewardsOther = GameDataManager.Instance.mapRewardsData[MapRewardsType.ANY_OTHER][GlobalVariables.ruinLevelGenerationData.levelId];

      // A first win shows the FIRST_TIME amounts and every replay shows the ANY_OTHER amounts. The
      // 100 percent rewards live only in the separate table.
      MapRewards lvlRewards = (rewardsTypes[0]) ? lvlRewardsFirst : lvlRewardsOther;

      toAddXp = lvlRewards.player_xp;
      t = lvlRewards.t;
      u = lvlRewards.u;
      if (rewardsTypes[2])
      {
        // Replays list only the packages the chance roll granted in PrepareEndSequence.
        packages = this.replayForgePackGiven;
      }
      else
      {
        packages = lvlRewards.forge_packages;
      }

      // Regular-level resources are credited here, while the cards below only animate them into
      // the top bar. PvP amounts are shown but not credited in this coroutine.
      this.AddResources(t, u);
    }

    SharedEffectsManager fxMngr = SharedEffectsManager.Instance;
    TopBarController topBar = MegaManager.Instance.topBar;

    if (toAddXp > 0)
    {
      GameObject xpCard = ObjectsInstantiator.LoadObject(this.xpFullCard.transform.parent.gameObject);
      xpCard.transform.SetParent(this.normalRewardsContent);
      xpCard.transform.localScale = this.xpFullCard.transform.parent.localScale;
      xpCard.transform.localRotation = this.xpFullCard.transform.parent.localRotation;
      xpCard.transform.localPosition = this.xpFullCard.transform.parent.localPosition;
      xpCard.SetActive(true);
      xpCard.transform.Find("FullXpCard").GetComponent<FullXpCard>().Init(toAddXp, true, 0.5f, 0.5f, () =>
        {
          CreateResourceTrailFx(fxMngr.xpTrailFx, xpCard.transform, topBar.newXPBar.transform, true, () =>
          {
            MegaManager.Instance.topBar.AnimateXP(0);
          });
        });
    }

    if (t > 0)
    {
      GameObject re = ObjectsInstantiator.LoadObject(this.resources.transform.parent.gameObject);
      re.transform.SetParent(this.normalRewardsContent);
      re.transform.localScale = resources.transform.parent.localScale;
      re.transform.localRotation = resources.transform.parent.localRotation;
      re.transform.localPosition = resources.transform.parent.localPosition;
      re.SetActive(true);
      re.transform.Find("FullResources").GetComponent<FullResourcesCard>().Init(t, 0, 0, true, 0.5f, 0.5f, () =>
        {
          CreateResourceTrailFx(fxMngr.titaniumTrailFx, re.transform, topBar.lblTitanium.transform, true, () =>
          {
            Destroy(CreateFx(fxMngr.titaniumShineFx, topBar.lblTitanium.transform), ShineLifeTime);
            topBar.UpdateTopBar();
          });
        });
    }

    if (u > 0)
    {
      GameObject re = ObjectsInstantiator.LoadObject(this.resources.transform.parent.gameObject);
      re.transform.SetParent(this.normalRewardsContent);
      re.transform.localScale = resources.transform.parent.localScale;
      re.transform.localRotation = resources.transform.parent.localRotation;
      re.transform.localPosition = resources.transform.parent.localPosition;
      re.SetActive(true);
      re.transform.Find("FullResources").GetComponent<FullResourcesCard>().Init(0, u, 0, true, 0.5f, 0.5f, () =>
        {
          CreateResourceTrailFx(fxMngr.uraniumTrailFx, re.transform, topBar.lblUranium.transform, true, () =>
          {
            Destroy(CreateFx(fxMngr.uraniumShineFx, topBar.lblUranium.transform), ShineLifeTime);
            topBar.UpdateTopBar();
          });
        });
    }

    // Forge cards are skipped for events and for PvP self-defense tests.
    if (packages != null && !MegaManagerBattle.instance.isPveEvent)
    {
      if (!MegaManagerBattle.instance.isPvP || !MegaManagerBattle.instance.isSelfDefenseTest)
      {
        foreach (KeyValuePair<int, int> pair in packages)
        {
          GameObject re = ObjectsInstantiator.LoadObject(this.forge.transform.parent.gameObject);
          re.transform.SetParent(this.normalRewardsContent);
          re.transform.localScale = this.forge.transform.parent.localScale;
          re.transform.localRotation = forge.transform.parent.localRotation;
          re.transform.localPosition = forge.transform.parent.localPosition;
          re.SetActive(true);
          re.transform.Find("ForgeCard").GetComponent<MapForgeReward>().Init(pair.Key, pair.Value, true);
        }
      }
    }

    if (MegaManagerBattle.instance.isPvP && !MegaManagerBattle.instance.isSelfDefenseTest)
    {
      if (this.stolenParts != null)
      {
        Transform partTransform = this.piece.transform.parent;
        foreach (PlayerTitanPart part in this.stolenParts)
        {
          Transform re = ObjectsInstantiator.LoadObject(partTransform.gameObject).transform;
          re.SetParent(this.normalRewardsContent);
          re.localScale = partTransform.localScale;
          re.localRotation = partTransform.localRotation;
          re.localPosition = partTransform.localPosition;
          re.gameObject.SetActive(true);
          re.Find("FullCardPiece").GetComponent<FullCardPiece>().Init(part, null, true, false, 0.5f, 0.5f);
        }
      }
      if (this.stolenArtifacts != null)
      {
        Transform arBackup = this.artifact.transform.parent;
        foreach (Artifact arti in this.stolenArtifacts)
        {
          Transform re = ObjectsInstantiator.LoadObject(arBackup.gameObject).transform;
          re.SetParent(this.normalRewardsContent);
          re.localScale = arBackup.localScale;
          re.localRotation = arBackup.localRotation;
          re.localPosition = arBackup.localPosition;
          re.gameObject.SetActive(true);
          re.Find("FullArtifact").GetComponent<FullCardArtifact>().Init(arti, true, true, 0.5f, 0.5f);
        }
      }
    }
    this.rewardShowed = true;
    if (MegaManagerBattle.instance != null)
    {
      if (!MegaManagerBattle.instance.isPvP && !MegaManagerBattle.instance.isPveEvent)
      {
        // On the level set by unlock_second_pilot_pve_level, a first completion opens the tutorial
        // pilot popup.
        int unlockSecondPilotLevelId = GameDataManager.Instance.globals["unlock_second_pilot_pve_level"].AsInt;
        if (GlobalVariables.ruinLevelGenerationData.levelId == unlockSecondPilotLevelId)
        {
          if (!PlayerManager.Instance.player.availablePveMaps[PVEMode.NORMAL].ContainsKey(unlockSecondPilotLevelId) || this.IsLevelCompletedForFirstTime)
          {
            TutorialManager.instance.pilotPopupControl.gameObject.SetActive(true);
            TutorialManager.instance.pilotPopupControl.
                Init(TutorialManager.TypingDelayBetweenChars, Vector2.left * 0.4f + Vector2.up * 0.25f, "tid_tut_battle_05_01", string.Empty, null);
          }
        }
      }
    }

    yield return new WaitForSeconds(1f);
    this.collectButton.SetActive(true);
  }

  /// <summary>
  /// Number of levels gained, set by ShowLevelUpRewards(int) and used to find the previous level's
  /// row.
  /// </summary>
  private int much;

  public GameObject lblPilots;

  public UnityEngine.GameObject glowLevelUp;
  public UnityEngine.Transform centralWingTransform;
  public UnityEngine.Transform afterWingTrasform;
  public UnityEngine.GameObject lblCongrats;
  public CanvasGroupFader bgLevelUp;

  /// <summary>
  /// Counts GoToNextStep calls. Step 1 is the first tap after the end panel.
  /// </summary>
  private int step;

  /// <summary>
  /// Stays 0 until ManagePlayerXp runs in the final step. When it is positive, later taps go
  /// through the level-up branch instead of the step branches.
  /// </summary>
  private int lvlUp;
  private bool lvlUpResourcesShown;
  private bool lvlUpRewardsShown;
  /// <summary>
  /// t1 is the wing growth and fade timing, and t2 is passed to the faders in LevelUpShown.
  /// </summary>
  private float t1 = 0.5f;
  private float t2 = 1f;
  /// <summary>
  /// Sums of the reward t and u amounts, added up in PrepareEndSequence and reported to analytics
  /// in SendPVEEndCommand.
  /// </summary>
  private int addU;
  private int addT;
  private bool _called;

  /// <summary>
  /// Advances the end screen one stage per call and hides collectButton first. Trace for a first
  /// win at 100 percent: step 1 shows the 100 percent table, step 2 the normal table, and step 3
  /// finishes, adds XP and opens level-up or goes home. Without the 100 percent reward, step 2
  /// finishes. A loss goes home on step 1.
  /// </summary>
  private IEnumerator GoToNextStep()
  {
    this.collectButton.SetActive(false);
    ++this.step;
    bool[] rewards = this.GetTheRewardTypes();
    // Levels listed in hide_100_reward_levels skip the 100 percent table, so their final step is
    // step 2.
    bool hide100 = !MegaManagerBattle.instance.isPvP && !MegaManagerBattle.instance.isPveEvent && GameDataManager.Instance.tutorialConsts["hide_100_reward_levels"].AsArray.Contains(GlobalVariables.ruinLevelGenerationData.levelId.ToString());
    if (this.lvlUp > 0)
    {
      // After level-up resources, the next tap opens the rewards panel. Any tap after that presses
      // the home button.
      if (this.lvlUpResourcesShown && !this.lvlUpRewardsShown)
      {
        StartCoroutine(this.ShowLevelUpRewards(false));
      }
      else
      {
        this.homeButtonBase.GetComponent<BaseOrMapEndScreenButton>().OnClick();
      }
    }
    else
    {
      if (this.step == 1)
      {
        if (this._win)
        {
          // Step 1 on a win clears the pilot and trophy widgets and slides the pilot grid off
          // screen.
          this.lblPilots.SetActive(false);
          this.textTrofiezWon.gameObject.SetActive(false);
          this.middleTrfyyIcon.SetActive(false);
          this.middleTrofhyText.gameObject.SetActive(false);
          this.arrowUp.SetActive(false);
          this.arrowDown.SetActive(false);
          float animTime = 0.9f;
          LeanTween.move(this.pilotsGrid, this.pilotsGrid.anchoredPosition3D + Vector3.left * 3500f, animTime).setEase(LeanTweenType.easeInCubic);
          // Event wins show the points breakdown after the 0.9 s slide instead of a reward table.
          if (MegaManagerBattle.instance.isPveEvent)
          {
            StartCoroutine(this.DoPveEventAnim(animTime));
          }
          else
          {
            this.textTurretsDestroyed.gameObject.SetActive(true);
            // The percentage is rounded to a whole number, so 66.7 shows as 67%. The number
            // appears 0.6 s after its label.
            this.textTurretsDestoryedNumber.text = GetTurrentsPercentage().ToString("F0") + "%";
            yield return new WaitForSeconds(0.6f);
            this.textTurretsDestoryedNumber.gameObject.SetActive(true);

            if (!hide100 && rewards[1] && this._win)//is 100 medals & victory
            {
              StartCoroutine(this.ShowRewards100Percent());
            }
            else
            {
              StartCoroutine(this.ShowRewardsNormal());
            }
          }
        }
        else
        {
          this.homeButtonBase.GetComponent<BaseOrMapEndScreenButton>().OnClick();
        }
      }
      else if (this.step == 2 && !hide100 && rewards[1] && this._win)//is 100 medals & victory
      {
        // Second tap after a 100 percent win: the normal table follows the 100 percent one.
        StartCoroutine(this.ShowRewardsNormal());
      }
      else if (this.step == 2 || (this.step == 3 || !this._win))
      {
        // Final step. It runs finish, then adds player XP once and copies the resulting level to
        // levelServerSide.
        this.finish();
        if (this.lvlUp == 0)
        {
          this.lvlUp = ManagePlayerXp();
          PlayerManager.Instance.player.levelServerSide = PlayerManager.Instance.player.Level;
        }
        if (this.lvlUp > 0)
        {
          AnalyticsManager.Instance.PlayerLevelUp(this.lvlUp + 1);

          // lvlUp is an int here, so this starts the wing animation overload rather than the
          // rewards panel.
          StartCoroutine(this.ShowLevelUpRewards(this.lvlUp));
        }
        else
        {
          this.homeButtonBase.GetComponent<BaseOrMapEndScreenButton>().OnClick();
        }
      }
      else
      {
        // Any tap beyond the known steps leaves through the home button.
        this.homeButtonBase.GetComponent<BaseOrMapEndScreenButton>().OnClick();
      }
    }
  }

  /// <summary>
  /// Drives input and the PvP trophy count once the sequence is prepared. It does nothing while the
  /// improve-army popup is open, and after a tutorial has finished it only holds timeScale at 1.
  /// </summary>
  private void LateUpdate()
  {
    if (!this._initiated)
    {
      return;
    }
    if (this.popupImproveArmy.activeSelf)
    {
      return;
    }

    if (TutorialManager.instance.active && this._finished)
    {
      Time.timeScale = 1f;
      return;
    }

    if (Input.touchCount == 1)
    {
      // A finger lifted while collectButton is visible advances one step. GoToNextStep hides the
      // button at once, so one tap cannot advance twice before the next stage brings it back.
      if (Input.GetTouch(0).phase == TouchPhase.Ended && this.collectButton.activeSelf)
      {
        StartCoroutine(this.GoToNextStep());
        return;
      }
    }
    if (this._animateTrophies)
    {
      // Each trophy takes 2 s divided by the bet, so a bet of 20 counts one every 0.1 s and the
      // whole count takes about 2 s.
      this._timeToNextTrohpy = 2f / (_win ? GlobalVariables.PvP.TROFIEZ_BET.win : GlobalVariables.PvP.TROFIEZ_BET.lose);
      this._countTimeToNextTrohpy += Time.deltaTime;

      this._coubtTimeToShowTrophyIcon -= Time.deltaTime;

      if (this._countTimeToNextTrohpy >= this._timeToNextTrohpy)
      {
        // A flying trophy icon spawns at most every 0.5 s. It is cloned at the middle icon, moves
        // linearly to rankingTrophy and is destroyed on arrival.
        if (this._coubtTimeToShowTrophyIcon <= 0f)
        {
          this._coubtTimeToShowTrophyIcon = 0.5f;
          GameObject pb = ObjectsInstantiator.LoadObject(this.middleTrfyyIcon, Vector3.zero, Quaternion.identity);
          pb.transform.SetParent(this.middleTrfyyIcon.transform.parent);
          pb.transform.localScale = this.middleTrfyyIcon.transform.localScale;
          pb.transform.position = this.middleTrfyyIcon.transform.position;
          pb.transform.rotation = this.middleTrfyyIcon.transform.rotation;
          LeanTween.move(pb, this.rankingTrophy.transform.position, 0.5f).setEase(LeanTweenType.linear).onComplete = () =>
          {
            Destroy(pb);
          };
        }
        this._countTimeToNextTrohpy = 0f;
        // The shown number always counts up, while the running total goes up on a win and down on
        // a loss.
        this.middleTrofhyText.text = (int.Parse(this.middleTrofhyText.text) + 1).ToString("n0");
        this.startTrophies += _win ? 1 : -1;
        MegaManager.Instance.topBar.OverrideTrophies(this.startTrophies);
        this.mineTrohpies.text = this.startTrophies.ToString("n0");
        // Counting stops once the shown number reaches the bet for the outcome.
        if (int.Parse(this.middleTrofhyText.text) >= (_win ? GlobalVariables.PvP.TROFIEZ_BET.win : GlobalVariables.PvP.TROFIEZ_BET.lose))
        {
          this._animateTrophies = false;
        }
      }
    }
  }

  /// <summary>
  /// Walks every titan on the grid to the door once. The door is unregistered for the end sequence,
  /// and titans whose rounded tile is outside Tools.CheckIfTileInRange stay where they are. With
  /// tut set, it also reports tutorial analytics as a win for level -1 with zero t and u, and
  /// schedules the tutorial's next step.
  /// </summary>
  public void moveAllTitansToDoorEntrance(bool tut = false)
  {
    if (this._titansMovde)
    {
      return;
    }

    this._titansMovde = true;
    GridControl.instance.doorObject.GetComponent<DoorsControl>().unregisterTheDoorForEndSequence();

    // Door and titan positions are rounded to whole tile coordinates for the path request.
    int posx = Mathf.RoundToInt(GridControl.instance.doorObject.transform.position.x);
    int posz = Mathf.RoundToInt(GridControl.instance.doorObject.transform.position.z);

    foreach (BattleObject titan in ObjectCreationManager.ALL_TITANS_ON_GRID)
    {
      if (titan != null)
      {
        if (titan.obj != null)
        {
          int titanxpos = Mathf.RoundToInt(titan.transform.position.x);
          int titanzpos = Mathf.RoundToInt(titan.transform.position.z);
          if (Tools.CheckIfTileInRange(titanxpos, titanzpos))
          {
            titan.moveAndSelectComponent.InitMove(new int[]
            {
              titanxpos,
              titanzpos
            }, new int[]
            {
              posx,
              posz
            }, false, null, null, true);
          }
        }
      }
    }

    if (tut)
    {
      this.prepareTitansArray();
      AnalyticsManager.Instance.BattleEnd(-1, true, GlobalVariables.TIME_TO_LOOSE <= 0f, GlobalVariables.TIME_TO_LOOSE, this._titans, GetTurrentsPercentage(), 0, 0);
      StartCoroutine(this.WaitBeforeGoToNextStep());
    }
  }

  /// <summary>
  /// Gives the titans 2 s to walk before the tutorial moves to its next step.
  /// </summary>
  private IEnumerator WaitBeforeGoToNextStep()
  {
    yield return new WaitForSeconds(2f);
    TutorialManager.instance.GoToNextStep();
  }
}
