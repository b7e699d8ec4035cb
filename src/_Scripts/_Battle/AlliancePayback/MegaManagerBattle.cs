/*
 * Runs one battle scene. Awake resets static battle state and picks the kind of level from global
 * variables: tutorial, alliance war, PvP or own-defense test, PvE event, boss, or numbered PvE
 * level. For the remote kinds it starts map downloads. Start sets up the top bar and UI panels,
 * and builds a plain PvE battle at once. The other kinds reach InitBattle through download
 * callbacks. Failures and the back button go through the loading-panel callback to the alliance or
 * main menu scene, while alliance war battles end through Quit, which posts defense armor to the
 * "alliance/map" service.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;
using UnityEngine.UI;

public class MegaManagerBattle : MonoBehaviour
{
    /// <summary>
    /// Filled from the "data" object in GotMapStatus; its "hash" entry picks the alliance scenario
    /// to fetch next.
    /// </summary>
    public static JSONClass ALLIANCE_MAP_STATUS = null;

    /// <summary>
    /// Set in Awake for each mode. For numbered PvE it is the parsed level name and LEVEL is that
    /// level's sector; alliance war sets both to the alliance level.
    /// </summary>
    public static int LEVEL_TYPE;
    public static int LEVEL;

    public bool isPvP;
    public bool isPveEvent;

    public bool tacticalMode;
    public uint tactiaclMoves;
    public bool destroyAllMode;

    public bool isSelfDefenseTest;

    public GameObject introRoot;
    public GameObjectHolder introPrefab;
    public GameObject intro;

    /// <summary>
    /// Static, so it is recreated in each Awake and cleaned up in OnDestroy to avoid carrying
    /// pilots into the next battle.
    /// </summary>
    public static List<PlayerPilot> pilotsCloned;

    public TitansAsBossesPveManager titansBossesManger;
    public string pvpName;

    public List<GameObject> titansOnButtons = new List<GameObject>();
    /// <summary>
    /// Ids written by GetResult with armor 0, ahead of the defenses that still stand.
    /// </summary>
    public List<int> destroyedDefenses = new List<int>();
    /// <summary>
    /// Taken from the RETREAT_ARMOR global in Awake, or 1.0 when that global is missing.
    /// </summary>
    public float armorRetreatMultiplier = 1.0f;

    public GameObject putTitanEditorCanvas;
    public InputField titanID;
    public GameObject retreatButton;

    public static MegaManagerBattle instance;

    /// <summary>
    /// Deadline timestamp compared with Utils.GetTimestamp in Update. 0 means no deadline, and only
    /// alliance war battles set it.
    /// </summary>
    int tsEditing;

    /// <summary>
    /// Clears instance only if it still points here, so a newer manager set by a later Awake is not
    /// wiped.
    /// </summary>
    private void OnDestroy()
    {
        intro = null;
        titansBossesManger = null;
        putTitanEditorCanvas = null;
        titanID = null;
        retreatButton = null;
        introRoot = null;

        CleanUpUtils.CleanUp(ref pilotsCloned);

        if(instance == this)
            instance = null;
    }

    void Update()
    {
        // Resetting tsEditing before Quit makes the deadline fire once instead of calling Quit
        // every frame after it passes.
        int ts = Utils.GetTimestamp();
        if(tsEditing > 0 && tsEditing <= ts)
        {
            tsEditing = 0;
            Quit();
        }
    }

    /// <summary>
    /// GAME_FINISHED stays true while the intro plays and is set back to false in StartCinematic.
    /// </summary>
    public void LoadIntro()
    {
        GlobalVariables.GAME_FINISHED = true;

        GameObject introObj = GenericSingleton<CachingLoader>.Instance.Load(introPrefab);

        introObj.transform.SetParent(introRoot.transform, false);

        introObj.SetActive(true);
        Intro.Instance.Init(SendBattleInitCommand, ShowCommanderBeforeCinematic);
    }

    void SendBattleInitCommand()
    {
        AnalyticsManager.Instance.BattleStart(-1, GlobalVariables.SELECTED_TITANS, (int) EBattleOrigin.INTRO_VIDEO_SKIPPED);
    }

    void ShowCommanderBeforeCinematic()
    {
        // Pauses the game while the two commander messages type out. The chain runs
        // ShowCommanderBeforeCinematic, then SecondCommanderMessage, then StartCinematic, and
        // StartCinematic restores timeScale 1.
        Time.timeScale = 0;
        TutorialManager.instance.pilotPopupControl.gameObject.SetActive(true);
        TutorialManager.instance.pilotPopupControl.Init(
            TutorialManager.TypingDelayBetweenChars,
            Vector2.left * 0.4f,
            "tid_tutorial_2",
            string.Empty,
            null,
            TextAnchor.UpperRight,
            SecondCommanderMessage);

        TutorialManager.instance.pilotPopupNewsControl.Init(
            "jerry",
            "tid_tutorial_2",
            "tid_tutorial_2",
            true,
            SecondCommanderMessage);
    }

    /// <summary>
    /// Second step of the message chain, wired to both popup controls like the first, with
    /// StartCinematic as the next step.
    /// </summary>
    void SecondCommanderMessage()
    {
        TutorialManager.instance.pilotPopupControl.Init(TutorialManager.TypingDelayBetweenChars,
            Vector2.left * 0.4f,
            "tid_tutorial_2_1",
            string.Empty,
            null,
            TextAnchor.UpperRight,
            StartCinematic);

        TutorialManager.instance.pilotPopupNewsControl.Init(
                "jerry",
                "tid_tutorial_2",
                "tid_tutorial_2_1",
                true,
                StartCinematic);
    }

    void StartCinematic()
    {
        Time.timeScale = 1;
        TutorialManager.instance.pilotPopupControl.gameObject.SetActive(false);
        IntroControl.instance.initIntro();

        // Releases the prefab that LoadIntro loaded through the same CachingLoader.
        GenericSingleton<CachingLoader>.Instance.Destroy(introPrefab);
        Battle0Controller.Instance.StartSequence();

        GlobalVariables.GAME_FINISHED = false;
    }

    /// <summary>
    /// LEAVE "LEVEL"
    /// </summary>
    public void Quit()
    {
        // Leaving runs in two steps: the loading panel shows, then ContinueQuit runs as its
        // callback with no extra wait.
        UILoadingPanelControl.instance.showHide(true);

        UILoadingPanelControl.instance.callback = ContinueQuit;

        UILoadingPanelControl.instance.waitBeforeCallback = 0.0f;
    }

    /// <summary>
    /// Saved and NotSaved both load the alliance scene, so the player leaves whether or not the
    /// result is stored.
    /// </summary>
    void ContinueQuit()
    {
        UILoadingPanelControl.SHOW_ON_LOAD = true;

        string result = GetResult();
        ObmelorDictionary<string, string> data = Utils.CreateCommonDictionary();
        data.Add("result", result);
        PVPCommunicationManager.Instance.StartCallService("alliance/map", UpdaterManager.METHOD_POST, data, Saved, NotSaved);
    }

    /// <summary>
    /// Builds a JSON object mapping defense id strings to armor. Destroyed ids come first with 0,
    /// then every defense still present with its current armor. For example, destroyedDefenses {7,
    /// 3} and one live defense 12 at 450 armor give {"3":0,"7":0,"12":450}.
    /// </summary>
    string GetResult()
    {
        JSONClass destroyedTitans = new JSONClass();
        // Sorting puts the destroyed ids in ascending key order in the posted result.
        destroyedDefenses.Sort();
        foreach(int id in destroyedDefenses)
            destroyedTitans.Add(id.ToString(), new JSONData(0));
        // Entries whose BattleObject or its obj is null are skipped, so missing defenses add no
        // key.
        foreach(BattleObject obj in ObjectCreationManager.ALL_DEFENSES)
            if(obj != null && obj.obj != null)
        {
                destroyedTitans.Add(obj.objectId.uniqueId.ToString(), new JSONData(obj.statsControl.getCurrentArmor()));
            }
        Debug.Log("PVA RESOULT: " + destroyedTitans.ToString());
        return destroyedTitans.ToString();
    }

    void Saved(JSONClass json)
    {
        Debug.Log(json.ToString());

        MegaManager.Instance.topBar.DeactivateBuildingInfo();
        SoundManager.instance.CallBeforeLoadLevel();
        ConnectionManager.Instance.LoadLevelWithIndicator("AllianceSceneAndroid");
    }

    /// <summary>
    /// LEAVE "LEVEL"
    /// </summary>
    void NotSaved(string msg)
    {
        Debug.Log(msg);

        MegaManager.Instance.topBar.DeactivateBuildingInfo();
        SoundManager.instance.CallBeforeLoadLevel();
        ConnectionManager.Instance.LoadLevelWithIndicator("AllianceSceneAndroid");
    }

    /// <summary>
    /// Visits only even-numbered slots in slotsObjects (the 2nd, 4th, 6th…). It skips the last
    /// right and last left slots, then asks each remaining slot to test for defenses. With six
    /// slots, s2, s4 and s6 are visited, and s6 is skipped if it is one of the end slots.
    /// </summary>
    public void UpdateSlotBarriers()
    {
        Transform rightTile = Tools.GetLastRightSlot();
        Transform leftTile = Tools.GetLastLeftSlot();
        int counter = 1;
        foreach(GameObject slot in ObjectCreationManager.instance.slotsObjects)
        {
            if(counter % 2 == 0)
            {
                if(slot != rightTile.gameObject && slot != leftTile.gameObject)
                {
                    slot.GetComponent<SlotControl>().testForHavingDefensesAndUpdate(false);
                }
            }
            counter++;
        }
    }

    void Awake()
    {
        // Set first because the end of Awake and InitBattle read instance.isPvP and
        // instance.isPveEvent.
        instance = this;

        if(GlobalVariables.PvP.ALLIANCE_WAR_BATTLE)
        {
            // The same deadline InitBattle uses for the alliance timer: lock start plus the
            // alliance attacking time.
            tsEditing = GlobalVariables.PvP.TS_START_LOCK + GameDataManager.Instance.allianceData.attackingTime;
        }

        // Hide chat while in play mode
        if (ChatManager.Instance != null)
            ChatManager.Instance.Hide();

        armorRetreatMultiplier = GameDataManager.Instance.globals.ContainsKey(GLOBAL.RETREAT_ARMOR.ToString()) ? 
            GameDataManager.Instance.GetGlobal(GLOBAL.RETREAT_ARMOR).AsFloat 
            : 1.0f;

        pilotsCloned = new List<PlayerPilot>();

        // Keeps an ALLIANCE exit target from the previous scene; any other target is cleared, and
        // Start sets the target for PvP.
        if(GlobalVariables.PvP.EXIT_TARGET != PvPExitTarget.ALLIANCE)
            GlobalVariables.PvP.EXIT_TARGET = PvPExitTarget.NULL;

        // The following statics outlive the scene, so each battle resets them before any object
        // uses them.
        AStar.MAX_Z = new List<int> {GridControl.WORLD_HEIGHT};
        Tools.passThroughTiles = new List<Vector3[]>();
        MoveAndSelectComponent.NEXT_ATTACK_FROM_AI_TITAN = false;
        TitansPilotComponent.chargeUsed = false;
        
        GlobalVariables.LEVEL_WON = 0;
        GlobalVariables.PAUSE = false;
        GlobalVariables.TACTICAL_PAUSE_USED = false;
        GlobalVariables.GAME_FINISHED = false;
        GlobalVariables.IGNORE_NEXT_TAP_ON_GRID = false;
        GlobalVariables.SPEED_UP_EXTRACTORS = 0;

        CameraControl.DRAGGING = false;
        CameraControl.ZOOMING = false;
        CameraControl.FOCUS_ON_DEPLOYED_TITAN = false;
        CameraControl.DELTA_MOVE = 0;

        DragControl.OMMIT_NEXT_TAP = false;
        InfoBattlePanelManager.INFO_POPUP_ON = false;
        GlobalVariables.ALREADY_UNBLOCKING_TAP_BLOCK = false;

        GlobalVariables.Statistics.reset();

        StatsControl.ALL_BARS = new List<GameObject>();

        Time.timeScale = 1;
        // Tutorial battles run slightly slower than normal speed.
        if(TutorialManager.instance.active) Time.timeScale = 0.9f;

        GlobalVariables.IN_PLAY_MODE = true;

        if (!TutorialManager.instance.active)
            Input.multiTouchEnabled = true;

        // Order decides the mode. The tutorial wins over a PvP map name, a map name wins over a
        // selected PvE event, and only then are boss or numbered levels checked.
        if(TutorialManager.instance.active)
        {
            LEVEL_TYPE = 1;
            LEVEL = 1;
        }
        else if(!string.IsNullOrEmpty(GlobalVariables.PvP.MAP_NAME))
        {
            isPvP = true;
            
            if(GlobalVariables.PvP.ALLIANCE_WAR_BATTLE)
            {
                int level = MegaManagerAllianceDefense.allianceInfo["level"].AsInt;
                // A player whose alliance building is at level 0 fights at level 1, whatever the
                // alliance level is.
                if(PlayerManager.Instance.player.GetBuildingByBuildingType(BuildingType.ALLIANCE).currentLevel == 0) level = 1;

                LEVEL_TYPE = level;
                LEVEL = level;

                GetThePvPAllianceMap();
            }
            else
            {
                // The defense building level, raised to at least 1, sets the PvP level.
                LEVEL = LEVEL_TYPE = Mathf.Max(1, PlayerManager.Instance.player.GetBuildingByBuildingType(BuildingType.DEFENSE).currentLevel);
                GetThePvPMap(GlobalVariables.PvP.MAP_NAME);
            }
        }
        else if(GlobalVariables.PveEvents.SelectedEvent != null)
        {
            isPveEvent = true;
            tacticalMode = false;
            tactiaclMoves = 0;
            PVEEventData eventData = GlobalVariables.PveEvents.SelectedEvent;
            LEVEL = LEVEL_TYPE = eventData.Sector;
            destroyAllMode = eventData.DestroyAllMode;
            DefenseEditorManager.GetPveEventMap(CallbackWhenFinishedDownloadingScenario,
                StartCoroutine, eventData.MapHash);
        }
        else
        {
            // Any loaded level name containing "boss" is a boss level. Any other name must be a
            // whole number, or int.Parse throws.
            if(UIAndCreationControl.CURRENT_LOADED_LEVEL.Contains("boss"))
            {
                titansBossesManger = new TitansAsBossesPveManager(GameDataManager.Instance.bossesData);
                LEVEL_TYPE = GlobalVariables.ruinLevelGenerationData.levelId;
                LEVEL = GlobalVariables.ruinLevelGenerationData.sector;
                tacticalMode = false;
                tactiaclMoves = 0;
                destroyAllMode = GameDataManager.Instance.levelGeneratorData[GlobalVariables.Map.PVE_MODE][LEVEL_TYPE].destroyAllMode;
            }
            else
            {
                LEVEL_TYPE = int.Parse(UIAndCreationControl.CURRENT_LOADED_LEVEL);
                LEVEL = GameDataManager.Instance.levelGeneratorData[GlobalVariables.Map.PVE_MODE][LEVEL_TYPE].sector;
				tacticalMode = false;
                tactiaclMoves = 0;
                destroyAllMode = GameDataManager.Instance.levelGeneratorData[GlobalVariables.Map.PVE_MODE][LEVEL_TYPE].destroyAllMode;
            }
        }
        // Clearing the global map name keeps the next battle scene from taking the PvP branch by
        // mistake; pvpName keeps the value.
        pvpName = GlobalVariables.PvP.MAP_NAME;
        GlobalVariables.PvP.MAP_NAME = string.Empty;

        if(!GlobalVariables.IN_PLAY_MODE)
            titansBossesManger = new TitansAsBossesPveManager(GameDataManager.Instance.bossesData);
        // Invincible mode
        if(!instance.isPvP && !instance.isPveEvent)
        {
            // God mode applies to non-PvP, non-event battles. It turns on when the level id is
            // listed in INVINCIBLE_LEVELS and the player does not yet have that level among the
            // normal available maps.
            JSONArray arr = GameDataManager.Instance.globals[GLOBAL.INVINCIBLE_LEVELS.ToString()].AsArray;
            int levelID = GlobalVariables.ruinLevelGenerationData.levelId;
            GlobalVariables.Cheat.GOD_MODE = arr.Contains(levelID.ToString()) && !PlayerManager.Instance.player.availablePveMaps[PVEMode.NORMAL].ContainsKey(levelID);
        }
    }

    /// <summary>
    /// Alliance maps are fetched in two requests: the wonder owner status first, then the scenario
    /// named by its hash. A PvP level of 0 is raised to 1.
    /// </summary>
    void GetThePvPAllianceMap()
    {
        if(GlobalVariables.PvP.LEVEL == 0) GlobalVariables.PvP.LEVEL = 1;
        GlobalVariables.SELECTED_TITANS = null;
        AllianceDefenseEditorManager.GetTheDefenseScenarioWonderOwnerStatus(GotMapStatus, DidntGetMapStatus);
    }

    void GotMapStatus(JSONClass json)
    {
        Debug.Log(json);

        ALLIANCE_MAP_STATUS = json["data"].AsObject;
        AllianceDefenseEditorManager.GetTheDefenseScenario(GotMap, DidntGetMap, ALLIANCE_MAP_STATUS["hash"].Value);
    }

    /// <summary>
    /// On failure the loading panel shows and onCompletedLoadingScreen leaves the scene after 0.1
    /// seconds.
    /// </summary>
    void DidntGetMapStatus(string msg)
    {
        Debug.Log(msg);

        UILoadingPanelControl.instance.waitBeforeCallback = 0.1f;
        UILoadingPanelControl.instance.callback = onCompletedLoadingScreen;
        UILoadingPanelControl.instance.showHide(true);
    }

    void GotMap(JSONClass json)
    {
        Debug.Log(json.ToString());

        // The titans part is kept statically for the alliance defense code. The map object is
        // turned back into a string because InitBattle takes a string.
        MegaManagerAllianceDefense.titansFromMap = json["data"].AsObject["titans"].AsObject;
        InitBattle(json["data"].AsObject["map"].AsObject.ToString());
        UILoadingPanelControl.instance.showHide(false);
    }

    void DidntGetMap(string msg)
    {
        Debug.Log(msg);

        UILoadingPanelControl.instance.waitBeforeCallback = 0.1f;
        UILoadingPanelControl.instance.callback = onCompletedLoadingScreen;
        UILoadingPanelControl.instance.showHide(true);
    }

    /// <summary>
    /// A map name equal to the player's own user id means testing their own defense. PvP globals
    /// are filled from the player's level, resources and trophies with a zero trophy bet, and the
    /// scenario comes from the "defenseEditorSave" PlayerPrefs key instead of a download.
    /// </summary>
    void GetThePvPMap(string levelName)
    {
        if(levelName == ConnectionManager.userID)
        {
            isSelfDefenseTest = true;
            GlobalVariables.PvP.LEVEL = PlayerManager.Instance.player.GetBuildingLevelByBuildingType(BuildingType.DEFENSE);
            GlobalVariables.PvP.PVP_MODE = PvPMode.ATTACK_BATTLE;
            GlobalVariables.PvP.T = PlayerManager.Instance.player.GetTitanium();
            GlobalVariables.PvP.U = PlayerManager.Instance.player.GetUranium();
            GlobalVariables.PvP.TROFIEZ = PlayerManager.Instance.player.trophies;
            GlobalVariables.PvP.TROFIEZ_BET = new TrophiesData(0, 0);
            GlobalVariables.PvP.ARTIFACTS = 0;
            GlobalVariables.PvP.PIECES = 0;
            GlobalVariables.SELECTED_TITANS = null;

            InitBattle(PlayerPrefs.GetString("defenseEditorSave"));

            return;
        }

        if(GlobalVariables.PvP.LEVEL == 0) GlobalVariables.PvP.LEVEL = 1;
        GlobalVariables.SELECTED_TITANS = null;
        // Passing StartCoroutine lets the download run as a coroutine on this behaviour.
        DefenseEditorManager.GetTheDefenseScenario(CallbackWhenFinishedDownloadingScenario, StartCoroutine, levelName);
    }

    /// <summary>
    /// v is the success flag, and on success xmlValue holds the scenario passed to InitBattle.
    /// </summary>
    void CallbackWhenFinishedDownloadingScenario(bool v, string xmlValue)
    {
        if(v)
        {
            InitBattle(xmlValue);
            UILoadingPanelControl.instance.showHide(false);
        }
        else
        {
            UILoadingPanelControl.instance.waitBeforeCallback = 0.1f;
            UILoadingPanelControl.instance.callback = onCompletedLoadingScreen;
            UILoadingPanelControl.instance.showHide(true);
        }
    }

    void Start()
    {
        Handheld.StopActivityIndicator();

        // Hide resources
        MegaManager.Instance.topBar.HideLeftInfo();
        MegaManager.Instance.topBar.HideResources();

        if(isPvP)
        {
            MegaManager.Instance.topBar.primeryBackButtonAction = PvPBackButtonPressed;

            if(GlobalVariables.PvP.ALLIANCE_WAR_BATTLE)
            {
                UIManager.instance.canvas.SetActive(true);
                UIManager.instance.panelTitans.SetActive(false);
                UIManager.instance.panelPause.SetActive(false);
                UIManager.instance.pvpPanelRoot.SetActive(true);
                UIManager.instance.buttonExit.SetActive(true);

                UIManager.instance.pvpBackButtonPanel.SetActive(true);

                MegaManager.Instance.topBar.SetPVPInfo(MegaManagerAllianceDefense.allianceInfo["name"].Value, GlobalVariables.PvP.TROFIEZ, GlobalVariables.PvP.U, GlobalVariables.PvP.T);
                MegaManager.Instance.topBar.ShowPVP();
            }
            else
            {
                // Checking defenses hides the battle canvas and sets the exit to HQ or ALLIANCE.
                // FORCE_GO_TO_MAIN_MENU clears the target instead, so onCompletedLoadingScreen
                // loads the main menu.
                if(GlobalVariables.PvP.PVP_MODE == PvPMode.CHECK_DEFENSES || GlobalVariables.PvP.PVP_MODE == PvPMode.CHECK_DEFENSES_ALLIANCE)
                {
                    UIManager.instance.pvpPanelRoot.SetActive(false);
                    UIManager.instance.canvas.SetActive(false);

                    UIManager.instance.pvpBackButtonPanel.SetActive(true);
                    GlobalVariables.PvP.EXIT_TARGET = (GlobalVariables.PvP.PVP_MODE == PvPMode.CHECK_DEFENSES ? PvPExitTarget.HQ : PvPExitTarget.ALLIANCE);

                    // There are certain situations when we need to go to the main menu instead of the building menu.
                    // -> The user is checking their own defenses
                    if (GlobalVariables.PvP.FORCE_GO_TO_MAIN_MENU)
                    {
                        GlobalVariables.PvP.FORCE_GO_TO_MAIN_MENU = false; // Don't forget to reset the bool!

                        GlobalVariables.PvP.EXIT_TARGET = PvPExitTarget.NULL;
                    }

                } else
                { 
                    UIManager.instance.canvas.SetActive(true);
                    UIManager.instance.panelTitans.SetActive(false);
                    UIManager.instance.panelPause.SetActive(false);
                    // Outside self tests, Unity's global Random is seeded with the PvP seed, and
                    // the seed is also stored on EndSequenceManager.
                    if(!isSelfDefenseTest) Random.seed = EndSequenceManager.RANDOM_SEED_TS = GlobalVariables.PvP.RANDOM_SEED;
                    UIManager.instance.pvpPanelRoot.SetActive(true);
                    UIManager.instance.buttonExit.SetActive(true);
                    UIManager.instance.pvpBackButtonPanel.SetActive(GlobalVariables.PvP.PVP_MODE == PvPMode.SCOUT_BATTLE);

                    // The back button shows only in scout battles; the retreat button shows in
                    // attack and revenge attack battles.
                    TurnOnOffBackretreatButtons(GlobalVariables.PvP.PVP_MODE == PvPMode.SCOUT_BATTLE, GlobalVariables.PvP.PVP_MODE == PvPMode.ATTACK_BATTLE || GlobalVariables.PvP.PVP_MODE == PvPMode.ATTACK_BATTLE_REVANGE);

                    if(GlobalVariables.PvP.EXIT_TARGET != PvPExitTarget.ALLIANCE)
                        GlobalVariables.PvP.EXIT_TARGET = PvPExitTarget.PVP_PANEL;

                    string pName = PlayerManager.Instance.GetPlayerName();

                    MegaManager.Instance.topBar.SetPVPInfo(isSelfDefenseTest ? pName : GlobalVariables.PvP.ENEMY_PLAYER_NAME, GlobalVariables.PvP.TROFIEZ, GlobalVariables.PvP.U, GlobalVariables.PvP.T);
                    MegaManager.Instance.topBar.ShowPVP();
                }
            }
        }
        else
        {
            UIManager.instance.pvpPanelRoot.SetActive(false);

            // PvE events and PvP battles get InitBattle from their download callbacks, so only
            // plain PvE levels build here.
            if(!isPveEvent)
                InitBattle();
        }
    }

    public void TurnOnOffBackretreatButtons(bool back, bool retret)
    {
        UIManager.instance.pvpBackButtonPanel.SetActive(back);
        MegaManager.Instance.topBar.btnBackPvP.interactable = back;
        retreatButton.SetActive(retret);
    }

    /// <summary>
    /// xmlValue is null for local PvE levels. Downloaded or saved scenarios pass their string to
    /// GridControl.InitScenario unchanged.
    /// </summary>
    public void InitBattle(string xmlValue = null)
    {
        ObjectCreationManager.instance.CheckStaticObjectsAndSwap();
        GridControl.instance.InitObjects();

        // Turret counters are zeroed before InitScenario builds the scenario's objects.
        GlobalVariables.Statistics.ALL_TURRETS = 0;
        GlobalVariables.Statistics.DESTROYED_TURRETS = 0;

        GridControl.instance.InitScenario(xmlValue);

        if(GlobalVariables.IN_PLAY_MODE)
        {
            if (isPvP)
            {
                if (!GlobalVariables.PvP.ALLIANCE_WAR_BATTLE)
                {
                    // The PvP timer comes from pvpStartData at the current PvP level. The alliance
                    // timer gets the seconds left until the tsEditing deadline.
                    PlayModeUIControl.instance.SetTimer(GameDataManager.Instance.pvpStartData[GlobalVariables.PvP.LEVEL].time);
                }
                else
                {
                    PlayModeUIControl.instance.SetTimer((GlobalVariables.PvP.TS_START_LOCK + GameDataManager.Instance.allianceData.attackingTime) - Utils.GetTimestamp());
                }
            }
            else if (isPveEvent)
            {
                PVEEventData eventData = GlobalVariables.PveEvents.SelectedEvent;
                // The event's titan is looked up by its id as a string key, and the event start
                // command is sent before the timer is set.
                Titan mTitan = PlayerManager.Instance.player.titans[eventData.TitanId.ToString()];
                CommandManager.Instance.SendPveEventStartCommand(eventData.EventId, mTitan);
                PlayModeUIControl.instance.SetTimer(eventData.GameTime);
            }
            else
            {
                GlobalVariables.setTheTimePerLevel();
            }
        
            if(tacticalMode)
                PlayModeUIControl.instance.SetMovesText();

            DropsManager.instance.initDrops();
            IntroControl.instance.initDefesnesIntro();
            InfoBattlePanelManager.instance.Init();


            // HIDE RETREAT BUTTON
            if (!instance.isPvP && !instance.isPveEvent)
            {
                // Retreat is hidden on levels 1 to 5 until that level appears in the player's
                // normal available maps.
                if(GlobalVariables.ruinLevelGenerationData.levelId == 1 && !PlayerManager.Instance.player.availablePveMaps[PVEMode.NORMAL].ContainsKey(1))
                    retreatButton.SetActive(false);
                else if(GlobalVariables.ruinLevelGenerationData.levelId == 2 && !PlayerManager.Instance.player.availablePveMaps[PVEMode.NORMAL].ContainsKey(2))
                    retreatButton.SetActive(false);
                else if(GlobalVariables.ruinLevelGenerationData.levelId == 3 && !PlayerManager.Instance.player.availablePveMaps[PVEMode.NORMAL].ContainsKey(3))
                    retreatButton.SetActive(false);
                else if(GlobalVariables.ruinLevelGenerationData.levelId == 4 && !PlayerManager.Instance.player.availablePveMaps[PVEMode.NORMAL].ContainsKey(4))
                    retreatButton.SetActive(false);
                else if(GlobalVariables.ruinLevelGenerationData.levelId == 5 && !PlayerManager.Instance.player.availablePveMaps[PVEMode.NORMAL].ContainsKey(5))
                    retreatButton.SetActive(false);
            }
        }
        else
        {
            // Outside play mode the intro controller component is removed.
            Destroy(IntroControl.instance);
        }

        if (TitanSelectButtonsManager.instance != null)
        {
            UITitanButton.resetAllTitanSelectButtons();
            TitanSelectButtonsManager.instance.StartInitTitansButtons(0.4f);
        }

        OptimizationManager.instance.Init();

        if(GlobalVariables.BARRIERS_ON)
        {
            UpdateSlotBarriers();
        }

        // In auto battle the loading panel stays up; AutoBattle hides it when it finishes.
        if(!GlobalVariables.AUTOBATTLE)
            UILoadingPanelControl.instance.showHide(false);
    }

    #region AutoBattle
    /// <summary>
    /// Orders buttons by their titan's uid parsed as an integer, ascending. A non-numeric uid
    /// throws.
    /// </summary>
    public static int CompareTitanButtons(UITitanButton a, UITitanButton b)
    {
        int a1 = int.Parse(a.myTitan.GetComponent<ObjectID>().titanClass.uid);
        int b1 = int.Parse(b.myTitan.GetComponent<ObjectID>().titanClass.uid);
        return a1.CompareTo(b1);
    }
    /// <summary>
    /// Resolves a battle without play. Each titan's score is round(power / power2difficulty + skill
    /// level sum / skillLevel2difficulty). Its fair share is round(levelDifficulty / titan count),
    /// and the relative gap (score − share) / share later picks its armor roll. With
    /// levelDifficulty 300 and three titans, the share is 100; a score of 120 gives 0.2.
    /// </summary>
    public IEnumerator AutoBattle()
    {
        yield return new WaitForSeconds(.1f);
        NewAutoBattleData data = GameDataManager.Instance.newAutoBattleData;
        int total = 0;
        ObmelorDictionary<Titan,float> dicDiffs = new ObmelorDictionary<Titan, float>();

        int levelDifficulty = GlobalVariables.ruinLevelGenerationData.difficulty;
        int nTitans = 0;

        System.Collections.Generic.List<UITitanButton> lButtons = new System.Collections.Generic.List<UITitanButton>();

        foreach (UITitanButton button in UITitanButton.ALL_TITAN_BUTTONS)
        {
            if (button.myTitan != null)
            {
                nTitans++;
                lButtons.Add(button);
            }
        }

        lButtons.Sort(CompareTitanButtons);

        foreach (UITitanButton button in lButtons)
        {
            if (button.myTitan == null)
                continue;

            Titan part = button.myTitan.GetComponent<ObjectID>().titanClass;

            float diffpower = 0;
            float diffskills = 0;
            diffpower += part.power / data.power2difficulty;
            int skills = 0;
            PlayerPilot pilot = part.pilot;
            foreach(int lvl in pilot.skills.Values)
                skills += lvl;
            diffskills += skills / (float)data.skillLevel2difficulty;
            int stitanDif = Mathf.RoundToInt(diffpower + diffskills);
            int litanDif = Mathf.RoundToInt( levelDifficulty / (float) nTitans );


            total += stitanDif;
            dicDiffs[part] = ( stitanDif - litanDif ) / (float)litanDif;
            Debug.Log("dicDiffs "+dicDiffs[part]);
        }
        Debug.LogFormat("<color=orange>levelDifficulty: {0}</color>", levelDifficulty);
        Debug.LogFormat("<color=orange>total: {0}</color>", total);
        // Overall gap relative to the level. A total of 330 against 300 gives (330 − 300) / 300 =
        // 0.1, which selects the roll data.
        float diff = total - levelDifficulty;
        Debug.LogFormat("<color=orange>diff: {0}</color>", diff);
        diff /= levelDifficulty;
        Debug.LogFormat("<color=orange>diff: {0}</color>",diff);
        AutoBattleRollData rollData = GameDataManager.Instance.GetRollData(diff);

        bool hasWon = false;
        bool hasCompleted = false;
        bool allTitansDestroyed = true;
        uint rndCompleted = 0;
        int destroyed = 0;

        // Rolls on a 0 to 10000 scale against probabilities scaled by 10000. A win chance of 0.65
        // means a roll below 6500 wins.
        uint rndWin = ObmelorRandomManager.Instance.GetRandom(0,10000);
        Debug.LogFormat("rndWin {0} / {1}",rndWin, rollData.win);
        if ( rndWin < Mathf.RoundToInt( rollData.win * 10000))
        {
            hasWon = true;
            rndCompleted = ObmelorRandomManager.Instance.GetRandom(0,10000);
            Debug.LogFormat("rndCompleted {0}", rndCompleted);
            // The battle counts as completed when the second roll is above completed × 10000.
            if ( rndCompleted > Mathf.RoundToInt( rollData.completed * 10000 ) )
            {
                hasCompleted = true;
            }

            foreach (UITitanButton button in lButtons)
            {
                if (button.myTitan == null)
                    continue;
                
                Titan part = button.myTitan.GetComponent<ObjectID>().titanClass;
                // use this differences to extract the armor
                AutoBattleRollData input = GameDataManager.Instance.GetRollData(dicDiffs[part]);
                // Armor loss is a random fraction between armorMin and armorMax for this titan's
                // gap, rounded to two decimals and applied to maximum armor. With max 1000,
                // current 800 and fraction 0.25, the loss is 250, leaving 550 and a slider value
                // of 0.55.
                uint rndArmor = ObmelorRandomManager.Instance.GetRandomRange((uint)Mathf.RoundToInt(input.armorMin*10000),(uint)Mathf.RoundToInt(input.armorMax*10000));
                Debug.Log(part.armor);
                Debug.Log(part.stats.armor);
                float resArmor = rndArmor / 10000f;
                resArmor = Mathf.Round(resArmor*100)/100f;
                int newA = Mathf.RoundToInt((int)part.stats.armor * resArmor);
                // Clamping keeps the new armor between 0 and maximum armor before it is stored
                // back into the unsigned field.
                uint A = (uint)Mathf.Clamp((float)(part.armor - newA),0,part.stats.armor);
                button.armorSlider.value = (float)A / (float)part.stats.armor;
                part.armor = A;
                button.myTitanStatsControl.armor = A;
                if (A <= 0)
                    button.myTitanStatsControl.ManualDead();
                Debug.LogFormat("armor {0}", part.armor);
                
                if (part.armor > 0)
                    allTitansDestroyed = false;
            }

            if (!allTitansDestroyed)
            {
                int turrets = 0;
                foreach (BattleObject obj in ObjectCreationManager.ALL_DEFENSES)
                {
                    if ( GameDataManager.Instance.TurretUsedInAutoBattle( obj.objectId.myID ) )
                        turrets++;
                }
                Debug.LogFormat("turrets {0}", turrets);
                if (!hasCompleted)
                {
                    // When not completed, destroyed turrets scale with how far the roll reached
                    // toward the threshold. With 10 counted turrets, completed 0.5 and a roll of
                    // 2500, floor(lerp(0, 10, 0.5)) gives 5.
                    destroyed = Mathf.FloorToInt(Mathf.Lerp(0, turrets, (float)rndCompleted / (rollData.completed * 10000)));
                }
                else
                    destroyed = turrets;

                DropsManager.instance.AddCollectedDrops(destroyed);
            }
           
        } else
        {
            // A lost roll sets every titan's armor to 0 and marks each one dead.
            foreach (UITitanButton button in lButtons)
            {
                if (button.myTitan == null)
                    continue;
                
                Titan part = button.myTitan.GetComponent<ObjectID>().titanClass;
                button.armorSlider.value = 0;
                part.armor = 0;
                button.myTitanStatsControl.armor = 0;
                button.myTitanStatsControl.ManualDead();
            }
        }
        GlobalVariables.Statistics.DESTROYED_TURRETS = destroyed;
        // A won roll needs at least one titan left alive; if every titan was destroyed, the losing
        // end sequence runs.
        if ( hasWon && !allTitansDestroyed )
        {
            EndSequenceManager.instance.moveAllTitansToDoorEntrance(TutorialManager.instance.active);
            EndSequenceManager.instance.StartEndSequence(true);
        }
        else
        {
            GlobalVariables.GAME_FINISHED = true;
            PlayModeUIControl.instance.LoseGameEndSequence(true);
        }

        yield return new WaitForSeconds(.1f);
        UILoadingPanelControl.instance.showHide(false);
    }
    #endregion
    /// <summary>
    /// Leaving goes through the loading panel, and onCompletedLoadingScreen picks the scene after
    /// 0.1 seconds.
    /// </summary>
    public void PvPBackButtonPressed()
    {   
        UILoadingPanelControl.instance.waitBeforeCallback = 0.1f;
        UILoadingPanelControl.instance.callback = onCompletedLoadingScreen;
        UILoadingPanelControl.instance.showHide(true);
    }

    /// <summary>
    /// Time scale and pause are reset because popups or the pause menu may have changed them. Only
    /// an ALLIANCE exit target loads the alliance scene; HQ, PVP_PANEL and NULL all load the main
    /// menu here.
    /// </summary>
    void onCompletedLoadingScreen()
    {
        UILoadingPanelControl.SHOW_ON_LOAD = true;
        Time.timeScale = 1;
        GlobalVariables.PAUSE = false;
        if (GlobalVariables.PvP.EXIT_TARGET == PvPExitTarget.ALLIANCE)
            ConnectionManager.Instance.LoadLevelWithIndicator("AllianceSceneAndroid");
        else
            ConnectionManager.Instance.LoadLevelWithIndicator("MainMenuSceneAndroid");
    }
}
