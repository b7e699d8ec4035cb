/*
 * Runs two kinds of scripted tutorial: numbered mandatory battle tutorials (activeBattleTutorial,
 * 0 meaning none) and contextual tutorials keyed by ContextTutorials (COUNT meaning none). Step
 * data from GameDataManager is turned into TutorialStep objects by PrepareStepsBattle or
 * PrepareStepsContext. A start method then sets _stepId to 1 and executes that step, and
 * GoToNextStep routes each advance to the battle or context advancer, which cleans up the finished
 * step and then starts the next step or ends the tutorial. A single overlay button on the blocker
 * (the "button through") is placed over one target object so only that target can be tapped;
 * LateUpdate keeps it aligned every frame and ButtonThroughClicked forwards the tap and advances.
 * Scene loads arrive through OnLevelWasLoadedEx, which resumes or starts tutorials based on the
 * loaded scene and on the counters and flags kept in this singleton.
 */
using SimpleJSON;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Singleton scene-load observer: Awake registers the static instance and subscribes to scene-load
/// notifications, and every other class reaches the tutorial state through
/// TutorialManager.instance.
/// </summary>
public class TutorialManager : MonoBehaviour, IOnSceneLoadedObserver
{
    /// <summary>
    /// Names of UI objects that LateUpdate matches by string to give the overlay button a
    /// per-object offset, and for the back buttons a size multiplier.
    /// </summary>
    private const string SelectTitanButton01 = "select_titan_button_01";
    private const string RadarBattleButton = "radar_battle_button";

    private const string SimpleBackButton = "SimpleBackButton";
    private const string BuildingBackButton = "BuildingBackButton";
    private const string SkillsToggle = "SkillsToggle";

    /// <summary>
    /// PlayerPrefs key for the passed-tutorial marker; GoToLoginThenToMapRadar writes "1" under it
    /// and Reset deletes it.
    /// </summary>
    public const string _TUTORIAL_KEY_NAME = "tutorialPassed";

    private const int TutorialXPArraySize = 2;

    /// <summary>
    /// True while the cinematic tutorial runs; StartCinematic sets it and FinishCinematic clears
    /// it, and OnLevelWasLoadedEx reads it to slow time, run the one-shot scene callback and count
    /// battle and radar entries.
    /// </summary>
    public bool active;

    /// <summary>
    /// Set true while a step must stop 3D interaction; every end, cancel or prepare path here
    /// resets it to false.
    /// </summary>
    public bool block3dActions;

    /// <summary>
    /// Set together with block3dActions while a step locks the camera; LateUpdate also sets it once
    /// the finger drag step is completed.
    /// </summary>
    public bool blockCameraDrag;

    public List<int[]> blockTiles = new List<int[]>();

    /// <summary>
    /// COUNT acts as the "no contextual tutorial" sentinel; IsContextTutorial, IsAnyTutorial and
    /// GoToNextStep all compare against it.
    /// </summary>
    private ContextTutorials _activeContextTutorial = ContextTutorials.COUNT;

    public GameObject panscan;
    public GameObject canvas;
    public GameObject panel3D;
    public GameObject panel2D;
    public GameObject blocker;
    public GameObject blockerAcademy;
    public GameObject finger;

   
    /// <summary>
    /// 0 means no battle tutorial; values 1 to 3 are set by the StartBattleTutorial methods and
    /// select the outer entry of _battleSteps.
    /// </summary>
    public int activeBattleTutorial;

    public GameObject arrowGridPrefab;

    public ArrowControl arrowControl;

    public PilotPopupControl pilotPopupControl;

    public PilotPopupNewsControl pilotPopupNewsControl;

    public PilotPopupControl pilotPopupLowControl;

    public DragFingerControl dragFingerControl;

    public static bool GO_TO_HANGAR = false;

    /// <summary>
    /// Set when the tutorial end sends the player through login; cleared as soon as the
    /// BattleEditor scene loads.
    /// </summary>
    public static bool AFTER_LOGIN_GO_TO_MAP = false;

    /// <summary>
    /// Incremented on each BattleEditor load while the cinematic is active; StartCinematicTutorial
    /// only hooks the intro callback when this equals 1.
    /// </summary>
    public int battleEntered;

    /// <summary>
    /// Incremented on each RadarScene load while the cinematic is active; GoStarightToBattle uses 0
    /// and 1 to pick which titan class to send.
    /// </summary>
    public int radarEntered;

    public AcademyController academyControl;

    public int[] playerLevelXpAfterTutorials;

    private GameObject _blockerBattle;

    /// <summary>
    /// Outer key is the battle tutorial number, inner key the step id; rebuilt from scratch on
    /// every PrepareStepsBattle call.
    /// </summary>
    private ObmelorDictionary<int, ObmelorDictionary<int, TutorialStep>> _battleSteps;

    /// <summary>
    /// One inner step table per ContextTutorials value below COUNT, rebuilt on every
    /// PrepareStepsContext call.
    /// </summary>
    private ObmelorDictionary<ContextTutorials, ObmelorDictionary<int, TutorialStep>> _contextSteps;

    /// <summary>
    /// Current step id of whichever tutorial is active; start paths set it to 1 and the advancers
    /// increment it, so step ids are expected to run 1, 2, 3 without gaps.
    /// </summary>
    private short _stepId;

    public static TutorialManager instance;

    /// <summary>
    /// One-shot callback: invoked and cleared on the next scene load, but only while the cinematic
    /// is active.
    /// </summary>
    public Action callbackWhenSceneLoaded;

    /// <summary>
    /// Armed by StartChekingIfClick; LateUpdate then sets click on the first single touch that ends
    /// and disarms itself.
    /// </summary>
    private bool _startCheckingClick;

    public bool click;

    /// <summary>
    /// When set before an advance, the finished step keeps its UI until the following advance;
    /// every advance resets it to false.
    /// </summary>
    public bool keepForNexttouchStep;

    /// <summary>
    /// Set when the next step is marked activatedManually; it makes EndTutorialBattle keep
    /// activeBattleTutorial so the tutorial can be resumed later, and makes FinishCinematic skip
    /// its init command once.
    /// </summary>
    private bool _doNotDeactivateTut;

    /// <summary>
    /// Step whose cleanup was postponed by keepForNexttouchStep; cleaned and cleared on the next
    /// advance.
    /// </summary>
    private TutorialStep _keepForNextTouch;

    /// <summary>
    /// Object the overlay button follows in LateUpdate; set by SetTheButtonThrough.
    /// </summary>
    private GameObject _buttonObj;

    /// <summary>
    /// When true, a forwarded tap leaves the overlay visible and does not advance the step.
    /// </summary>
    private bool _drag;

    /// <summary>
    /// When true, the overlay is scaled up by 15000 so it catches taps anywhere, and taps are not
    /// forwarded to the target.
    /// </summary>
    private bool tap_to_continue;

    private Vector2 _initPositionForFinger;

    /// <summary>
    /// One-shot request: on the next scene load outside the cinematic it is cleared and
    /// SendSpecialCommand is started.
    /// </summary>
    public bool runPvEStartCommand;

    [HideInInspector]
    public GameObject BlockerBattle
    {
        // Lazy lookup of the "TutBlocker" child of the UI canvas; returns null while UIManager or
        // its canvas is absent. Because Unity objects compare equal to null after destruction, a
        // blocker destroyed by a scene change is looked up again in the new canvas; the canvas
        // must contain that child or the lookup throws.
        get
        {
            if (this._blockerBattle == null && UIManager.instance != null && UIManager.instance.canvas != null)
            {
                this._blockerBattle = UIManager.instance.canvas.transform.Find("TutBlocker").gameObject;
            }
            return this._blockerBattle;
        }
        private set
        {
            this._blockerBattle = value;
        }
    }

    public CheckPointsManager checkPointsManager;

    /// <summary>
    /// Drops references to scene objects and clears the static instance only if it still points to
    /// this object, so a newer manager registered in its own Awake is left in place.
    /// </summary>
    private void OnDestroy()
    {
        this.canvas = (GameObject)null;
        this.panel3D = (GameObject)null;
        this.panel2D = (GameObject)null;
        this.blocker = (GameObject)null;
        this.finger = (GameObject)null;
        this.BlockerBattle = (GameObject)null;
        this.arrowGridPrefab = (GameObject)null;
        this.arrowControl = (ArrowControl)null;
        this.pilotPopupControl = (PilotPopupControl)null;
        this.pilotPopupNewsControl = (PilotPopupNewsControl)null;
        this.pilotPopupLowControl = (PilotPopupControl)null;
        this.dragFingerControl = (DragFingerControl)null;
        this.academyControl = (AcademyController)null;
        this._buttonThroughRectTranform = (RectTransform)null;
        CleanUpUtils.CleanUp<Button>(ref this._buttonThrough);
        if (!((UnityEngine.Object)TutorialManager.instance == (UnityEngine.Object)this))
            return;
        TutorialManager.instance = (TutorialManager)null;
    }

    /// <summary>
    /// The last manager to wake becomes the shared instance and starts receiving OnLevelWasLoadedEx
    /// calls.
    /// </summary>
    private void Awake()
    {
        TutorialManager.instance = this;
        OnSceneLoadedManager.Subscribe(this);
    }

    public short stepId
    {
        get
        {
            return this._stepId;
        }
        set
        {
            this._stepId = value;
        }
    }

    public void SetActiveBattleTutorial(int number)
    {
        this.activeBattleTutorial = number;
    }

    /// <summary>
    /// Caches the overlay button from the blocker's "Button" child, then bumps a session counter
    /// kept in PlayerPrefs: with no stored key it reads 0 and stores 1, with 4 stored it stores 5.
    /// </summary>
    private void Start()
    {
        _buttonThroughRectTranform = blocker.transform.Find("Button").GetComponent<RectTransform>();
        _buttonThrough = _buttonThroughRectTranform.GetComponent<Button>();

        this.sessionNumber = !PlayerPrefs.HasKey("sessionNumber") ? 0 : PlayerPrefs.GetInt("sessionNumber");
        ++this.sessionNumber;
        PlayerPrefs.SetInt("sessionNumber", this.sessionNumber);
    }

    /// <summary>
    /// Deletes the passed-tutorial marker; Unity also calls a MonoBehaviour method with this name
    /// in the editor when the component is reset.
    /// </summary>
    public void Reset()
    {
        PlayerPrefs.DeleteKey("tutorialPassed");
    }

    /// <summary>
    /// Ends the tutorial flow by unlocking the camera, marking the tutorial passed in PlayerPrefs
    /// and flagging the map as the destination after login, before the player and menu controllers
    /// take over.
    /// </summary>
    public void GoToLoginThenToMapRadar()
    {
        TutorialManager.instance.blockCameraDrag = false;
        TutorialManager.AFTER_LOGIN_GO_TO_MAP = true;
        PlayerPrefs.SetString("tutorialPassed", "1");
        PlayerManager.Instance.SetInitPlayer();
        MainMenuController.Instance.LoadBattleFromTutorialEnd();
    }

    /// <summary>
    /// Builds the one-titan team for a radar tutorial battle: on the first radar entry it looks for
    /// a completed titan with body modification X and class TANK, on the second for class RANGED.
    /// Any other radarEntered value, or no match, sends an empty list. The battle always uses
    /// level-generation entry 1 of the PvE mode map; the passed ruin only has its levelId changed.
    /// </summary>
    public void GoStarightToBattle(RuinInfo ruin)
    {
        List<Titan> list = new List<Titan>();
        if (TutorialManager.instance.radarEntered == 0)
        {
            ruin.levelId = 1;
            foreach (KeyValuePair<string, Titan> keyValuePair in PlayerManager.Instance.player.completedTitans)
            {
                if (keyValuePair.Value.body.titanPart.partModification == TitanPartModification.X && keyValuePair.Value.titanClass == TitanClass.TANK)
                {
                    // The matching titan is given to a fixed pilot that is reset to level 1 with 0
                    // xp and two named skills removed; the pilot key must exist in the player's
                    // pilots or the lookup throws.
                    PlayerManager.Instance.player.pilots["richy"].level = 1;
                    PlayerManager.Instance.player.pilots["richy"].xp = 0;
                    PlayerManager.Instance.player.pilots["richy"].skills.Remove("shield");
                    PlayerManager.Instance.player.pilots["richy"].skills.Remove("trumble");
                    PlayerManager.Instance.player.pilots["richy"].titan = keyValuePair.Value;
                    // Caps current armor at the stats value, e.g. armor 120 with stats.armor 100
                    // becomes 100, while armor 80 stays 80.
                    if (keyValuePair.Value.armor > keyValuePair.Value.stats.armor)
                    {
                        keyValuePair.Value.armor = keyValuePair.Value.stats.armor;
                    }
                    list.Add(keyValuePair.Value);
                    // Only the first matching titan in dictionary order is taken.
                    break;
                }
            }
        }
        else if (TutorialManager.instance.radarEntered == 1)
        {
            foreach (KeyValuePair<string, Titan> keyValuePair in PlayerManager.Instance.player.completedTitans)
            {
                if (keyValuePair.Value.body.titanPart.partModification == TitanPartModification.X && keyValuePair.Value.titanClass == TitanClass.RANGED)
                {
                    PlayerManager.Instance.player.pilots["sergio"].level = 1;
                    PlayerManager.Instance.player.pilots["sergio"].xp = 0;
                    PlayerManager.Instance.player.pilots["sergio"].skills.Remove("protection");
                    PlayerManager.Instance.player.pilots["sergio"].skills.Remove("grace_shot");
                    PlayerManager.Instance.player.pilots["sergio"].titan = keyValuePair.Value;
                    if (keyValuePair.Value.armor > keyValuePair.Value.stats.armor)
                    {
                        keyValuePair.Value.armor = keyValuePair.Value.stats.armor;
                    }
                    list.Add(keyValuePair.Value);
                    break;
                }
            }
        }
        LevelGeneratorData ld = GameDataManager.Instance.levelGeneratorData[GlobalVariables.Map.PVE_MODE][1];
        this.GoToBattleAndPrepare(ld, list);
    }

    /// <summary>
    /// Publishes the level id as a string, the level data and a copy of the titan list in global
    /// state, reports the battle start, then shows the loading panel with goToBattleScene as its
    /// callback so the scene load follows the panel.
    /// </summary>
    public void GoToBattleAndPrepare(LevelGeneratorData ruin, List<Titan> titans)
    {
        UIAndCreationControl.CURRENT_LOADED_LEVEL = ruin.levelId.ToString();
        GlobalVariables.ruinLevelGenerationData = ruin;
        GlobalVariables.SELECTED_TITANS = titans.ToArray();
        AnalyticsManager.Instance.BattleStart(-1, titans, ruin.maxTitans);
        UILoadingPanelControl.instance.callback = new UILoadingPanelControl.CallBack(this.goToBattleScene);
        UILoadingPanelControl.instance.showHide(true);
    }

    /// <summary>
    /// SHOW_ON_LOAD is set before the load so the loading panel is shown when the battle scene
    /// comes up.
    /// </summary>
    private void goToBattleScene()
    {
        UILoadingPanelControl.SHOW_ON_LOAD = true;
        ConnectionManager.Instance.LoadLevelWithIndicator("BattleEditor");
    }

    public static ObmelorDictionary<int, int> availablePveMaps = new ObmelorDictionary<int, int>();

    /// <summary>
    /// Starts the cinematic only when TestTutorial says it is needed and reports whether it did.
    /// </summary>
    public bool TestIfRunTutorial()
    {
        if (this.TestTutorial())
        {
            this.StartCinematic();
            return true;
        }
        return false;
    }

    /// <summary>
    /// The tutorial is required only while the "start" value of the extractor_t building in the
    /// server state object equals 0; any other value skips it.
    /// </summary>
    public bool TestTutorial()
    {
        if (ConnectionManager.Instance.objData["state"].AsObject["buildings"].AsObject["extractor_t"].AsObject["start"].AsInt
            != 0)
            return false;

        return true;
    }

    /// <summary>
    /// Prepares the cinematic battle: marks the tutorial active, selects the titans listed under
    /// titans_to_remove that the player owns, and selects level-generation entry 1 of the normal
    /// PvE mode. The array is sized by the list, so names the player lacks leave null entries at
    /// the end: 3 listed with 2 owned gives [titan, titan, null].
    /// </summary>
    private void StartCinematic()
    {
        this.active = true;
        UIAndCreationControl.CURRENT_LOADED_LEVEL = "tutorial_02";

        JSONArray tr = GameDataManager.Instance.tutorialConsts["titans_to_remove"].AsArray;
        GlobalVariables.SELECTED_TITANS = new Titan[tr.Count];
        int i = 0;
        ObmelorDictionary<string, Titan> titans = PlayerManager.Instance.player.titans;
        foreach (JSONNode value in tr)
        {
            if (titans.ContainsKey(value.Value))
            {
                GlobalVariables.SELECTED_TITANS[i] = titans[value.Value];
                ++i;
            }
        }
        LevelGeneratorData ld = GameDataManager.Instance.levelGeneratorData[PVEMode.NORMAL][1];
        GlobalVariables.ruinLevelGenerationData = ld;

        // Removes the locally stored user data once the cinematic has been set up.
        PlayerPrefs.DeleteKey("userData");
    }

    /// <summary>
    /// Clears click and arms LateUpdate to report the next single-touch release.
    /// </summary>
    public void StartChekingIfClick()
    {
        this.click = false;
        this._startCheckingClick = true;
    }

    /// <summary>
    /// Turns each step record into the TutorialStep subclass matching its name; a name not in the
    /// switch is dropped, which leaves a gap in the ids, and the advancers end the tutorial when
    /// the next id is missing.
    /// </summary>
    public void PrepareStepsBattle()
    {
        this._battleSteps = new ObmelorDictionary<int, ObmelorDictionary<int, TutorialStep>>();
        foreach (KeyValuePair<int, ObmelorDictionary<int, TutorialStepData>> keyValuePair in GameDataManager.Instance.battletutorialSteps)
        {
            ObmelorDictionary<int, TutorialStep> steps = new ObmelorDictionary<int, TutorialStep>();
            foreach (KeyValuePair<int, TutorialStepData> step in keyValuePair.Value)
            {
                switch (step.Value.name)
                {
                    case "character_dialog":
                        steps.Add(step.Key, (TutorialStep)new TutorialStepPilotDialog(step.Key, step.Value.name, step.Value.values));
                        break;
                    case "touch_screen":
                        steps.Add(step.Key, (TutorialStep)new TutorialStepTouchScreen(step.Key, step.Value.name, step.Value.values));
                        break;
                    case "character_cloud":
                        steps.Add(step.Key, (TutorialStep)new TutorialStepPilotCloud(step.Key, step.Value.name, step.Value.values));
                        break;
                    case "attack_tile":
                        steps.Add(step.Key, (TutorialStep)new TutorialStepTouchScreenAttackTile(step.Key, step.Value.name, step.Value.values));
                        break;
                    case "wait_till_destroyed":
                        steps.Add(step.Key, (TutorialStep)new TutorialStepWaitTillDestroyed(step.Key, step.Value.name, step.Value.values));
                        break;
                    case "automatic_click":
                        steps.Add(step.Key, (TutorialStep)new TutorialStepAutomaticClick(step.Key, step.Value.name, step.Value.values));
                        break;
                    case "camera_move":
                        steps.Add(step.Key, (TutorialStep)new TutorialStepCameraMove(step.Key, step.Value.name, step.Value.values));
                        break;
                    case "wait_till_end":
                        steps.Add(step.Key, (TutorialStep)new TutorialStepWaitTillEnd(step.Key, step.Value.name, step.Value.values));
                        break;
                    case "show_planet":
                        steps.Add(step.Key, (TutorialStep)new TutorialStepShowPlanet(step.Key, step.Value.name, step.Value.values));
                        break;
                    case "wait_till_click":
                        steps.Add(step.Key, (TutorialStep)new TutorialStepWaitTillClick(step.Key, step.Value.name, step.Value.values));
                        break;
                    case "load_scene":
                        steps.Add(step.Key, (TutorialStep)new TutorialStepLoadScene(step.Key, step.Value.name, step.Value.values));
                        break;
                    case "drag_assembler_element":
                        steps.Add(step.Key, (TutorialStep)new TutorialStepDragAssemblerElement(step.Key, step.Value.name, step.Value.values));
                        break;
                    case "wait_for_deploy":
                        steps.Add(step.Key, (TutorialStep)new TutorialStepWaitTillDeploy(step.Key, step.Value.name, step.Value.values));
                        break;
                    case "wait_for_move":
                        steps.Add(step.Key, (TutorialStep)new TutorialStepWaitTillMove(step.Key, step.Value.name, step.Value.values));
                        break;
                    case "wait_till_destroyed_all":
                        steps.Add(step.Key, (TutorialStep)new TutorialStepWaitTillDestroyedAll(step.Key, step.Value.name, step.Value.values));
                        break;

                    case "block":
                        steps.Add(step.Key, (TutorialStep)new TutorialStepBlockTile(step.Key, step.Value.name, step.Value.values));
                        break;

                    default:
                        break;
                }
            }
            this._battleSteps.Add(keyValuePair.Key, steps);
        }
    }

    /// <summary>
    /// Builds step tables for the first 16 ContextTutorials values, 0 to 15; contextTutorialSteps
    /// must hold an entry for each of them. Unknown step names are dropped as in
    /// PrepareStepsBattle.
    /// </summary>
    public void PrepareStepsContext()
    {
        this._contextSteps = new ObmelorDictionary<ContextTutorials, ObmelorDictionary<int, TutorialStep>>();
        int length = 16;
        for (int index = 0; index < length; ++index)
        {
            ObmelorDictionary<int, TutorialStep> steps = new ObmelorDictionary<int, TutorialStep>();
            foreach (KeyValuePair<int, TutorialStepData> step in GameDataManager.Instance.contextTutorialSteps[(ContextTutorials)index])
            {
                switch (step.Value.name)
                {
                    case "character_dialog":
                        steps.Add(step.Key, (TutorialStep)new TutorialStepPilotDialog(step.Key, step.Value.name, step.Value.values));
                        break;
                    case "touch_screen":
                        steps.Add(step.Key, (TutorialStep)new TutorialStepTouchScreen(step.Key, step.Value.name, step.Value.values));
                        break;
                    case "character_cloud":
                        steps.Add(step.Key, (TutorialStep)new TutorialStepPilotCloud(step.Key, step.Value.name, step.Value.values));
                        break;
                    case "attack_tile":
                        steps.Add(step.Key, (TutorialStep)new TutorialStepTouchScreenAttackTile(step.Key, step.Value.name, step.Value.values));
                        break;
                    case "wait_till_destroyed":
                        steps.Add(step.Key, (TutorialStep)new TutorialStepWaitTillDestroyed(step.Key, step.Value.name, step.Value.values));
                        break;
                    case "automatic_click":
                        steps.Add(step.Key, (TutorialStep)new TutorialStepAutomaticClick(step.Key, step.Value.name, step.Value.values));
                        break;
                    case "camera_move":
                        steps.Add(step.Key, (TutorialStep)new TutorialStepCameraMove(step.Key, step.Value.name, step.Value.values));
                        break;
                    case "wait_till_end":
                        steps.Add(step.Key, (TutorialStep)new TutorialStepWaitTillEnd(step.Key, step.Value.name, step.Value.values));
                        break;
                    case "show_planet":
                        steps.Add(step.Key, (TutorialStep)new TutorialStepShowPlanet(step.Key, step.Value.name, step.Value.values));
                        break;
                    case "wait_till_click":
                        steps.Add(step.Key, (TutorialStep)new TutorialStepWaitTillClick(step.Key, step.Value.name, step.Value.values));
                        break;
                    case "load_scene":
                        steps.Add(step.Key, (TutorialStep)new TutorialStepLoadScene(step.Key, step.Value.name, step.Value.values));
                        break;
                    case "drag_assembler_element":
                        steps.Add(step.Key, (TutorialStep)new TutorialStepDragAssemblerElement(step.Key, step.Value.name, step.Value.values));
                        break;
                    case "wait_for_deploy":
                        steps.Add(step.Key, (TutorialStep)new TutorialStepWaitTillDeploy(step.Key, step.Value.name, step.Value.values));
                        break;
                    case "wait_for_move":
                        steps.Add(step.Key, (TutorialStep)new TutorialStepWaitTillMove(step.Key, step.Value.name, step.Value.values));
                        break;
                    case "wait_till_destroyed_all":
                        steps.Add(step.Key, (TutorialStep)new TutorialStepWaitTillDestroyedAll(step.Key, step.Value.name, step.Value.values));
                        break;

                    case "block":
                        steps.Add(step.Key, (TutorialStep)new TutorialStepBlockTile(step.Key, step.Value.name, step.Value.values));
                        break;

                    default:
                        break;
                }
            }
            this._contextSteps.Add((ContextTutorials)index, steps);
        }
    }

    /// <summary>
    /// Blocks all input for the cinematic battle and, on the first battle entry only, hooks
    /// StartBattleTutorialFirstStep to run when the intro finishes.
    /// </summary>
    public void StartCinematicTutorial()
    {
        GameObject removeObject = GameObject.Find("ButtonEndBattle");
        if (removeObject != null)
        {
            removeObject.SetActive(false);
        }
        // Uses the lazy property, so the UI canvas with its TutBlocker must already be loaded
        // here.
        this.BlockerBattle.SetActive(true);
        this.block3dActions = true;
        this.blockCameraDrag = true;
        this.blocker.SetActive(true);
        if (this.battleEntered == 1)
            IntroControl.instance.callWhenFinishedForTutorial = new Action(this.StartBattleTutorialFirstStep);
    }

    /// <summary>
    /// Each battle tutorial start rebuilds the step tables before picking its number, because the
    /// first-step methods read _battleSteps straight away.
    /// </summary>
    public void StartBattleTutorial01()
    {
        this.PrepareStepsBattle();
        this.SetActiveBattleTutorial(1);
        this.StartBattle01TutorialFirstStep();
    }

    public void StartBattleTutorial02()
    {
        this.PrepareStepsBattle();
        this.SetActiveBattleTutorial(2);
        this.StartBattle02TutorialFirstStep();
    }

    public void StartBattleTutorial03()
    {
        this.PrepareStepsBattle();
        this.SetActiveBattleTutorial(3);
        this.StartBattle03TutorialFirstStep();
    }

    /// <summary>
    /// Starts a contextual tutorial at step 1, which must exist for the chosen type. SPEEDUPS
    /// raises the tutorial canvas to sorting order 128, TITAN_DEPLOYMENT reuses the battle
    /// preparation (which hides the blockers), and every other type shows the blocker.
    /// </summary>
    public void StartContextTutorial(ContextTutorials type)
    {
        this.PrepareStepsContext();
        this.activeContextTutorial = type;
        switch (this.activeContextTutorial)
        {
            case ContextTutorials.SPEEDUPS:
                this.canvas.GetComponent<Canvas>().sortingOrder = 128;
                break;
            case ContextTutorials.TITAN_DEPLOYMENT:
                this.PrepareBattleTutorial();
                break;
            default:
                this.blocker.SetActive(true);
                break;    
        }
        this._stepId = (short)1;
        this.ExecuteStepContext(this._contextSteps[this.activeContextTutorial][this._stepId]);
    }

    [HideInInspector]
    public ContextTutorials activeContextTutorial
    {
        get
        {
            return this._activeContextTutorial;
        }
        set
        {
            this._activeContextTutorial = value;
        }
    }

    /// <summary>
    /// Only the first battle tutorial sets blockSkill01 before running its step 1.
    /// </summary>
    private void StartBattle01TutorialFirstStep()
    {
        TitansPilotComponent.blockSkill01 = true;
        this.PrepareBattleTutorial();
        this._stepId = (short)1;
        this.ExecuteStepBattle(this._battleSteps[this.activeBattleTutorial][this._stepId]);
    }

    private void StartBattle02TutorialFirstStep()
    {
        this.PrepareBattleTutorial();
        this._stepId = (short)1;
        this.ExecuteStepBattle(this._battleSteps[this.activeBattleTutorial][this._stepId]);
    }

    private void StartBattle03TutorialFirstStep()
    {
        this.PrepareBattleTutorial();
        this._stepId = (short)1;
        this.ExecuteStepBattle(this._battleSteps[this.activeBattleTutorial][this._stepId]);
    }

    /// <summary>
    /// Shared battle setup: hides the end-battle and retreat buttons, re-fetches TutBlocker from
    /// the current canvas, hides both blockers, unblocks input and renames the grid door object and
    /// the last left slot to fixed names.
    /// </summary>
    private void PrepareBattleTutorial()
    {
        GameObject removeObject = GameObject.Find("ButtonEndBattle");
        if (removeObject != null)
        {
            removeObject.SetActive(false);
        }
        UIManager.instance.retreatButton.SetActive(false);
        this.BlockerBattle = UIManager.instance.canvas.transform.Find("TutBlocker").gameObject;
        this.BlockerBattle.SetActive(false);
        this.blocker.SetActive(false);
        this.block3dActions = false;
        this.blockCameraDrag = false;
        GridControl.instance.doorObject.name = "doors";
        Tools.GetLastLeftSlot().gameObject.name = "last_left_slot";
    }

    /// <summary>
    /// Resumes at the same battle and step, which re-executes the current step.
    /// </summary>
    public void ContinueMandatoryTutorialFromMenu()
    {
        this.ContinueMandatoryTutorialFromMenu(this.activeBattleTutorial, (int)this._stepId);
    }

    /// <summary>
    /// Step cleanup runs first with the old tables, since PrepareStepsBattle then replaces them;
    /// with _stepId above 0 the old tables and the current step must exist. After that the canvas
    /// is set to sorting order 100, the blocker is shown and the requested step starts.
    /// </summary>
    public void ContinueMandatoryTutorialFromMenu(int battle, int step)
    {
        if (this._stepId > 0)
            this.DeactivateSkillDependecies(this._battleSteps[this.activeBattleTutorial][this._stepId]);
        this.canvas.GetComponent<Canvas>().sortingOrder = 100;
        this.blocker.SetActive(true);

        this.PrepareStepsBattle();
        this.SetActiveBattleTutorial(battle);
        this._stepId = (short)step;
        this.ExecuteStepBattle(this._battleSteps[this.activeBattleTutorial][this._stepId]);
    }

    /// <summary>
    /// Re-runs the current battle step with the blocker shown.
    /// </summary>
    private void StartRadarBattle01Tutorial()
    {
        this.blocker.SetActive(true);
        this.ExecuteStepBattle(this._battleSteps[this.activeBattleTutorial][this._stepId]);
    }

    /// <summary>
    /// Sets up the cinematic battle after the intro: prepares the battle UI, then blocks input
    /// again and sets step 1 without executing it.
    /// </summary>
    public void StartBattleTutorialFirstStep()
    {
        this.PrepareBattleTutorial();
        this.BlockerBattle.SetActive(true);
        this.block3dActions = true;
        this.blockCameraDrag = true;
        this._stepId = (short)1;
    }

    /// <summary>
    /// Reports the step to analytics with a "last step" flag that is true when the id equals the
    /// step count: with 5 steps only id 5 reports true. This holds only for ids 1..n without gaps.
    /// The step is registered as a possible checkpoint before it starts.
    /// </summary>
    private void ExecuteStepBattle(TutorialStep step)
    {
        AnalyticsManager.Instance.BattleTutorial((int)this.activeBattleTutorial, (int)this._stepId,
          this._battleSteps[this.activeBattleTutorial].Count == (int)this._stepId);
        this.checkPointsManager.CheckForCheckPointAndRegister(this.activeBattleTutorial, (int)this._stepId);
        step.Start();
    }

    /// <summary>
    /// Context version of ExecuteStepBattle: analytics by the lower-case tutorial name, no
    /// checkpoint registration.
    /// </summary>
    private void ExecuteStepContext(TutorialStep step)
    {
        AnalyticsManager.Instance.ContextTutorial(this.activeContextTutorial.ToString().ToLower(), (int)this._stepId,
          this._contextSteps[this._activeContextTutorial].Count == (int)this._stepId);
        step.Start();
    }

    /// <summary>
    /// Overlay button found under the blocker; its listeners are replaced on each
    /// SetTheButtonThrough call.
    /// </summary>
    private Button _buttonThrough;

    /// <summary>
    /// Advances a contextual tutorial by one step. Example with steps 1, 2 and 3, where 3 is
    /// activatedManually: at step 1 it cleans up and runs step 2; at step 2 it moves _stepId to 3
    /// and ends the tutorial, leaving step 3 to be started elsewhere.
    /// </summary>
    public void GoToNextStepContext(bool ommitNextButtonThrough = false)
    {
        // Dropping the overlay's listeners keeps an earlier pending click from advancing again.
        if (ommitNextButtonThrough == true)
            this._buttonThrough.onClick.RemoveAllListeners();

        if (this._contextSteps == null)
            return;
        // A current id with no step means the tutorial already ran past its end.
        if (!this._contextSteps[this.activeContextTutorial].ContainsKey(this._stepId))
        {
            this.EndTutorialContext();
            return;
        }
        else if (this._contextSteps[this.activeContextTutorial][this._stepId].isContextualCheckpoint)
            this.SendTutorialEndFunnel();
        // Manually activated steps and steps flagged to outlive the next touch are not cleaned
        // here.
        if (!this._contextSteps[this.activeContextTutorial][this._stepId].activatedManually && !this.keepForNexttouchStep)
            this.DeactivateSkillDependecies(this._contextSteps[this.activeContextTutorial][this._stepId]);
        if (this._keepForNextTouch != null)
        {
            this.DeactivateSkillDependecies(this._keepForNextTouch);
            this._keepForNextTouch = (TutorialStep)null;
        }
        // The step saved here is cleaned on the next advance.
        if (this.keepForNexttouchStep)
            this._keepForNextTouch = this._contextSteps[this.activeContextTutorial][this._stepId];
        this.keepForNexttouchStep = false;
        if (this._contextSteps[this.activeContextTutorial].ContainsKey((int)this._stepId + 1) &&
          !this._contextSteps[this.activeContextTutorial][(int)this._stepId + 1].activatedManually)
        {
            // Read before the increment: a step marked last in its scene moves the id forward
            // without starting the next step, which then waits for a later start.
            bool lastStepInScene = this._contextSteps[this.activeContextTutorial][this._stepId].lastStepInScene;
            ++this._stepId;
            // Slot highlights from the pilot popup are destroyed on every automatic context
            // advance.
            foreach (GameObject slotHighlight in this.pilotPopupControl.slotHighlights)
                UnityEngine.Object.Destroy((UnityEngine.Object)slotHighlight);
            if (lastStepInScene)
                return;
            this.ExecuteStepContext(this._contextSteps[this.activeContextTutorial][this._stepId]);
        }
        else
        {
            if (this._contextSteps[this.activeContextTutorial].ContainsKey((int)this._stepId + 1) &&
              this._contextSteps[this.activeContextTutorial][(int)this._stepId + 1].activatedManually)
            {
                // The manual next step becomes the current id before the tutorial ends, so it
                // stays recorded as the step to resume.
                this._doNotDeactivateTut = true;
                ++this._stepId;
            }
            this.EndTutorialContext();
        }
    }

    /// <summary>
    /// Same advance logic for battle tutorials, without the checkpoint report or highlight cleanup;
    /// when the next step is manual, EndTutorialBattle keeps activeBattleTutorial, so a later
    /// ContinueMandatoryTutorialFromMenu can start that step.
    /// </summary>
    public void GoToNextStepBattle(bool ommitNextButtonThrough = false)
    {
        if (ommitNextButtonThrough == true)
            this._buttonThrough.onClick.RemoveAllListeners();

        if (this._battleSteps == null)
            return;
        if (!this._battleSteps[this.activeBattleTutorial].ContainsKey(this._stepId))
        {
            this.EndTutorialBattle();
            return;
        }
        if (!this._battleSteps[this.activeBattleTutorial][this._stepId].activatedManually && !this.keepForNexttouchStep)
            this.DeactivateSkillDependecies(this._battleSteps[this.activeBattleTutorial][this._stepId]);
        if (this._keepForNextTouch != null)
        {
            this.DeactivateSkillDependecies(this._keepForNextTouch);
            this._keepForNextTouch = (TutorialStep)null;
        }
        if (this.keepForNexttouchStep)
            this._keepForNextTouch = this._battleSteps[this.activeBattleTutorial][this._stepId];
        this.keepForNexttouchStep = false;
        if (this._battleSteps[this.activeBattleTutorial].ContainsKey((int)this._stepId + 1) &&
          !this._battleSteps[this.activeBattleTutorial][(int)this._stepId + 1].activatedManually)
        {
            bool lastStepInScene = this._battleSteps[this.activeBattleTutorial][this._stepId].lastStepInScene;
            ++this._stepId;
            if (lastStepInScene)
                return;
            this.ExecuteStepBattle(this._battleSteps[this.activeBattleTutorial][this._stepId]);
        }
        else
        {
            if (this._battleSteps[this.activeBattleTutorial].ContainsKey((int)this._stepId + 1) &&
              this._battleSteps[this.activeBattleTutorial][(int)this._stepId + 1].activatedManually)
            {
                this._doNotDeactivateTut = true;
                ++this._stepId;
            }
            this.EndTutorialBattle();
        }
    }

    public void GoToNextStep()
    {
        this.GoToNextStep(false);
    }

    /// <summary>
    /// A running battle tutorial takes priority over a contextual one; with neither active nothing
    /// happens.
    /// </summary>
    public void GoToNextStep(bool ommitNextButtonThrough)
    {
        Debug.LogFormat("<color=cyan>GoToNextStep:GoToNextStep</color>");

        if (ommitNextButtonThrough == true)
            this._buttonThrough.onClick.RemoveAllListeners();

        if (this.activeBattleTutorial != 0)
            this.GoToNextStepBattle();
        else if (this.activeContextTutorial != ContextTutorials.COUNT)
            this.GoToNextStepContext();
    }

    /// <summary>
    /// Presses the object in code: it invokes the Button's onClick if present, otherwise the object
    /// must carry a Toggle, which is switched on. Then it advances.
    /// </summary>
    public void SetTheButtonThroughAutomatic(GameObject obj)
    {
        Button component1 = obj.GetComponent<Button>();
        Toggle component2 = obj.GetComponent<Toggle>();
        if ((UnityEngine.Object)component1 != (UnityEngine.Object)null)
            component1.onClick.Invoke();
        else
            component2.isOn = true;
        this.GoToNextStep();
    }

    /// <summary>
    /// No-op when nothing runs. Otherwise it clears both tutorial kinds, hides the blockers and
    /// arrow, and restores normal time unless the game is paused.
    /// </summary>
    public void CancelTutorial()
    {
        if (this.activeBattleTutorial == 0 && this.activeContextTutorial == ContextTutorials.COUNT)
            return;
        this._doNotDeactivateTut = false;
        this.SetActiveBattleTutorial(0);
        this.activeContextTutorial = ContextTutorials.COUNT;
        this.block3dActions = false;
        this.blocker.SetActive(false);

        if (this.BlockerBattle != null)
            this.BlockerBattle.SetActive(false);

        this.arrowControl.gameObject.SetActive(false);
        if (GlobalVariables.PAUSE)
            return;
        Time.timeScale = 1f;
    }

    /// <summary>
    /// True when a battle tutorial is set or a contextual one is not COUNT.
    /// </summary>
    public bool IsAnyTutorial()
    {
        if (this.activeBattleTutorial == 0)
            return this._activeContextTutorial != ContextTutorials.COUNT;
        return true;
    }

    public bool IsBattleTutorial()
    {
        return this.activeBattleTutorial != 0;
    }

    public bool IsContextTutorial()
    {
        return this._activeContextTutorial != ContextTutorials.COUNT;
    }





    /// <summary>
    /// Debug output of the current battle step; it needs _battleSteps built and the current ids
    /// present.
    /// </summary>
    public void Print()
    {
        Debug.LogError(this.activeBattleTutorial);
        Debug.LogError(" " + this._battleSteps[this.activeBattleTutorial][this._stepId] + " " + this._stepId);
    }

    private RectTransform _buttonThroughRectTranform;

    /// <summary>
    /// Places the overlay button over obj: its screen position, scale, the given size and rotation
    /// are copied, and its click listener is replaced with one that forwards to
    /// ButtonThroughClicked. The blocker is shown only outside battle tutorials, and the button is
    /// looked up here too in case Start has not run yet.
    /// </summary>
    public void SetTheButtonThrough(Transform obj, Vector2 size, bool drag = false, bool tap_to_continue = false)
    {
        this._drag = drag;
        this.tap_to_continue = tap_to_continue;
        if (instance.activeBattleTutorial == 0)
            this.blocker.SetActive(true);

        if (_buttonThroughRectTranform == null)
        {
            _buttonThroughRectTranform = blocker.transform.Find("Button").GetComponent<RectTransform>();
            _buttonThrough = _buttonThroughRectTranform.GetComponent<Button>();
        }

        if (this.activeBattleTutorial == 0 || !this._battleSteps[this.activeBattleTutorial][this._stepId].justTap)
            this._buttonThroughRectTranform.gameObject.SetActive(true);

        this._buttonThroughRectTranform.gameObject.SetActive(true);
        this._buttonThroughRectTranform.anchoredPosition = Tools.GetScreenPositionFromWorldPosition(obj.position, 0.0f);
        this._buttonThroughRectTranform.localScale = obj.localScale;
        this._buttonThroughRectTranform.sizeDelta = size;
        this._buttonThroughRectTranform.localEulerAngles = obj.localEulerAngles;
        this._buttonThrough.onClick.RemoveAllListeners();
        this._buttonThrough.onClick.AddListener((UnityAction)(() => this.ButtonThroughClicked(obj.gameObject)));
        this._buttonThroughRectTranform.GetComponent<ButtonThroughControl>().Init(obj.gameObject, drag);
        // Tap-to-continue enlarges the overlay 15000 times, e.g. scale 1 becomes 15000, so it
        // covers the whole screen.
        if (tap_to_continue)
            this._buttonThroughRectTranform.localScale = this._buttonThroughRectTranform.localScale * 15000f;
        // Remembered so LateUpdate can keep the overlay aligned with the target while it moves.
        this._buttonObj = obj.gameObject;
    }

    public Vector2 GetTheButtonThroughPosition()
    {
        return this._buttonThroughRectTranform.anchoredPosition;
    }

    /// <summary>
    /// Handles a tap on the overlay. Multi-touch is ignored. For a battle justTap step the overlay
    /// is only hidden and the step advances the tutorial itself. Otherwise the tap is forwarded to
    /// the target unless in tap-to-continue mode, and the step advances unless in drag mode.
    /// </summary>
    private void ButtonThroughClicked(GameObject obj)
    {
        if (Input.touchCount > 1 || (UnityEngine.Object)this._buttonThroughRectTranform == (UnityEngine.Object)null)
            return;
        if (this.activeBattleTutorial != 0 && this._battleSteps[this.activeBattleTutorial][this._stepId].justTap)
        {
            this._buttonThroughRectTranform.gameObject.SetActive(false);
        }
        else
        {
            // The active context tutorial is captured before the tap is forwarded; if the
            // forwarded click starts or ends a context tutorial, the advance below is skipped so
            // the new tutorial's step is not advanced.
            ContextTutorials activeContextTutorial = this._activeContextTutorial;
            if (!this.tap_to_continue)
            {
                Button component1 = obj.GetComponent<Button>();
                Toggle component2 = obj.GetComponent<Toggle>();
                // Falls back to a Button in the children only when the object has neither a Button
                // nor a Toggle of its own.
                if ((UnityEngine.Object)component1 == (UnityEngine.Object)null && (UnityEngine.Object)component2 == (UnityEngine.Object)null)
                    component1 = obj.GetComponentInChildren<Button>();
                if ((UnityEngine.Object)component1 == (UnityEngine.Object)null)
                {
                    if ((UnityEngine.Object)component2 != (UnityEngine.Object)null)
                        component2.isOn = true;
                }
                else
                {
                    // A failing click handler is only logged, so the tutorial still hides the
                    // overlay and advances.
                    try
                    {
                        if (component1 != null)
                            component1.onClick.Invoke();
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }

                    // After one forwarded tap the target button's runtime-added click listeners
                    // are removed.
                    if (component1 != null)
                        component1.onClick.RemoveAllListeners();
                }
            }
            else
                GlobalVariables.IGNORE_NEXT_TAP_ON_GRID = true;
            if (this._drag)
                return;
            this._buttonThroughRectTranform.gameObject.SetActive(false);
            // Marks the last waiting dialog step with doNotSetCondition before the advance.
            if (TutorialStepPilotDialog.lastOneWaitStep != null)
                TutorialStepPilotDialog.lastOneWaitStep.doNotSetCondition = true;
            if (activeContextTutorial != this._activeContextTutorial)
                return;
            this.GoToNextStep();
        }
    }

    public void StartPlanetShow()
    {
        UIManager.instance.canvasTutorialPlanet.SetActive(true);
    }

    /// <summary>
    /// Shows the finger and starts its drag animation from its current anchored position to half a
    /// screen width to the left: with screen width 1080 and start (0, 0) it ends at (-540, 0).
    /// </summary>
    public void InitFingerDrag()
    {
        this.finger.SetActive(true);
        RectTransform component = this.finger.GetComponent<RectTransform>();
        this._initPositionForFinger = component.anchoredPosition;
        this.dragFingerControl.Init(this._initPositionForFinger, this._initPositionForFinger - Vector2.right * (float)Screen.width / 2f);
    }

    /// <summary>
    /// Runs after all Update calls each frame: records single-touch releases, completes the finger
    /// drag step, and keeps the overlay button on its moving target.
    /// </summary>
    private void LateUpdate()
    {
        if (this._startCheckingClick && Input.touchCount == 1 && Input.GetTouch(0).phase == TouchPhase.Ended)
        {
            this.click = true;
            this._startCheckingClick = false;
        }
        // The drag step counts as done once the finger is showing, the camera is being dragged and
        // the camera check around the doors passes; the camera is then locked again, its delta
        // zeroed and the tutorial advanced.
        if (this.finger.activeSelf && CameraControl.DRAGGING && CameraControl.instance.checkIfCameraAroundDoors(true))
        {
            LeanTween.cancel(this.finger);
            this.finger.SetActive(false);
            this.blockCameraDrag = true;
            this.block3dActions = true;
            CameraControl.DELTA_MOVE = 0.0f;
            this.GoToNextStep();
        }
        // Overlay tracking only runs while the overlay is visible in the hierarchy and has a
        // target.
        if (!this._buttonThroughRectTranform.gameObject.activeInHierarchy || !((UnityEngine.Object)this._buttonObj != (UnityEngine.Object)null))
            return;
        Vector3 zero = Vector2.zero;
        float num = 1f;
        // Offsets in anchored units per known target name; the names differ, so at most one branch
        // applies and any other name gets no offset.
        if (this._buttonObj.name == "select_titan_button_01")
        {
            zero = new Vector2(-190f, -150f);
        }
        if (this._buttonObj.name == "SkillsToggle")
        {
            zero = new Vector2(230f, 60f);
        }
        if (this._buttonObj.name == "radar_battle_button")
        {
            zero = new Vector2(-150f, 160f);
        }
        if (this._buttonObj.name == "SimpleBackButton" || this._buttonObj.name == "BuildingBackButton")
        {
            zero = new Vector2(50f, -50f);
            num = 1.8f;
        }
        if (this._buttonObj.name == "xpInitialSlider")
        {
            zero = new Vector2(0.0f, 55f);
        }
        if (this._buttonObj.name == "panelBonus")
        {
            zero = new Vector2(250f, 0.0f);
        }
        if (this._buttonObj.name == "ButtonGoToGoals")
        {
            zero = new Vector2(0.0f, 42f);
        }
        // Example: a back button 100 x 80 in size is followed at its screen position plus (50,
        // -50) with size 180 x 144 after the 1.8 multiplier.
        this._buttonThroughRectTranform.anchoredPosition = Tools.GetScreenPositionFromWorldPosition(this._buttonObj.transform.position, 0.0f) + zero;
        this._buttonThroughRectTranform.localScale = this._buttonObj.transform.localScale;
        // Targets without a RectTransform get a 300 x 300 area.
        this._buttonThroughRectTranform.sizeDelta = (UnityEngine.Object)this._buttonObj.GetComponent<RectTransform>() != (UnityEngine.Object)null ? this._buttonObj.GetComponent<RectTransform>().sizeDelta : new Vector2(300f, 300f);
        this._buttonThroughRectTranform.sizeDelta *= num;
        // A zero-width target borrows its parent's size, so the parent must have a RectTransform.
        if (Mathf.Approximately(this._buttonThroughRectTranform.sizeDelta.x, 0.0f))
            this._buttonThroughRectTranform.sizeDelta = this._buttonObj.transform.parent.GetComponent<RectTransform>().sizeDelta;
        if (!this.tap_to_continue)
            return;
        // Scale is copied from the target every frame before this multiply, so the 15000 factor
        // does not build up over frames.
        this._buttonThroughRectTranform.localScale = this._buttonThroughRectTranform.localScale * 15000f;
    }

    /// <summary>
    /// Undoes what a finished step set up: normal time is restored if the step paused and the game
    /// is not paused, the step clears its own dependencies, then shared UI is hidden by step name.
    /// Dialog and touch steps keep the arrow when arrowControl reports isManuall; names with no
    /// case hide nothing here.
    /// </summary>
    private void DeactivateSkillDependecies(TutorialStep step)
    {
        if (step.pause && !GlobalVariables.PAUSE)
            Time.timeScale = 1f;
        step.ClearDependencies();
        Debug.Log((object)step.name);
        switch (step.name)
        {
            case "character_dialog":
                this.pilotPopupControl.gameObject.SetActive(false);
                this.pilotPopupNewsControl.gameObject.SetActive(false);
                this.pilotPopupLowControl.gameObject.SetActive(false);
                if (!this.arrowControl.isManuall)
                {
                    this.arrowControl.gameObject.SetActive(false);
                    break;
                }
                break;
            case "touch_screen":
                if (!this.arrowControl.isManuall)
                {
                    this.arrowControl.gameObject.SetActive(false);
                    break;
                }
                break;
            case "character_cloud":
                this.arrowControl.gameObject.SetActive(false);
                break;
            case "attack_tile":
                this.arrowControl.gameObject.SetActive(false);
                break;
            case "wait_till_destroyed":
                break;
            case "automatic_click":
                break;
            case "camera_move":
                break;
            case "drag_camera":
                break;
            case "wait_till_end":
                break;
            case "wait_till_destroyed_all":
            case "wait_till_move":
            case "wait_till_deploy":
                this.pilotPopupControl.gameObject.SetActive(false);
                this.pilotPopupNewsControl.gameObject.SetActive(false);
                this.pilotPopupLowControl.gameObject.SetActive(false);
                this.arrowControl.gameObject.SetActive(false);
                break;
            case "show_planet":
                UIManager.instance.canvasTutorialPlanet.SetActive(false);
                break;
            case "wait_till_click":
                break;
            case "load_scene":
                break;
            case "drag_assembler_element":
                this.arrowControl.gameObject.SetActive(false);
                this.finger.SetActive(false);
                break;
        }
    }

    /// <summary>
    /// Reports a context tutorial as finished at most once: the lower-case enum name, e.g.
    /// GO_TO_DEFENSE as "go_to_defense", is sent and then stored in the player's list, which later
    /// calls check first.
    /// </summary>
    private void SendTutorialEndFunnel()
    {
        string str = this.activeContextTutorial.ToString().ToLower();
        if (PlayerManager.Instance.player.contextTutorials.Contains(str))
            return;
        CommandManager.Instance.SendTutorialEndCommand(str);
        PlayerManager.Instance.player.contextTutorials.Add(str);
    }

    /// <summary>
    /// Sends the completion report if still unsent, clears the active context tutorial, unblocks
    /// input, hides blockers and arrow, and restores normal time unless paused.
    /// </summary>
    private void EndTutorialContext()
    {
        this.SendTutorialEndFunnel();
        this.activeContextTutorial = ContextTutorials.COUNT;
        this._doNotDeactivateTut = false;
        this.block3dActions = false;
        this.blocker.SetActive(false);
        if (this.BlockerBattle != null)
            this.BlockerBattle.SetActive(false);
        this.arrowControl.gameObject.SetActive(false);
        if (GlobalVariables.PAUSE)
            return;
        Time.timeScale = 1f;
    }

    /// <summary>
    /// Ends a battle tutorial, keeping its number when the next step is manual so it can be
    /// resumed. In the main menu scene it refreshes the bars and, if inMainMenu is set, shows the
    /// player info on the top bar.
    /// </summary>
    private void EndTutorialBattle()
    {
        string activeSceneName = SceneLoaderHelper.GetActiveSceneName();
        Debug.Log((object)"End");
        if (!this._doNotDeactivateTut)
            this.SetActiveBattleTutorial(0);
        this._doNotDeactivateTut = false;
        this.block3dActions = false;
        if (activeSceneName == "MainMenuSceneAndroid")
            MainMenuController.Instance.RefreshBars();
        this.blocker.SetActive(false);
        if (this.BlockerBattle != null)
            this.BlockerBattle.SetActive(false);
        this.arrowControl.gameObject.SetActive(false);
        if (!GlobalVariables.PAUSE)
            Time.timeScale = 1f;
        if (!(activeSceneName == "MainMenuSceneAndroid") || !MainMenuStaticVariables.inMainMenu)
            return;
        MegaManager.Instance.topBar.ShowPlayerInfo(true);
    }

    /// <summary>
    /// Stops the running contextual tutorial at once; _stepId is set to the number of prepared
    /// tutorial types (16 after PrepareStepsContext), so _contextSteps must already be built.
    /// </summary>
    public void ForceEndContextualTutorial()
    {
        this._doNotDeactivateTut = false;
        this._stepId = (short)this._contextSteps.Count;
        this.EndTutorialContext();
    }

    /// <summary>
    /// Sends the init state command and clears active, except once right after a tutorial ended on
    /// a manual next step.
    /// </summary>
    public void FinishCinematic()
    {
        if (!this._doNotDeactivateTut)
        {
            CommandManager.Instance.SendInitStateCommand();
            this.active = false;
        }
        this._doNotDeactivateTut = false;
    }

    /// <summary>
    /// Starts a coroutine that calls back after delay seconds.
    /// </summary>
    public void DelayedCall(Action callBack, float delay)
    {
        this.StopCoroutine("DelayedCallCourutine");
        this.StartCoroutine(this.DelayedCallCourutine(callBack, delay));
    }

    public void CancelDelayedCall()
    {
        this.StopCoroutine("DelayedCallCourutine");
    }

    /// <summary>
    /// The time scale is checked once at the start: when time is running the wait uses scaled
    /// seconds, when it is stopped at 0 it waits real seconds, so the callback still fires during a
    /// pause.
    /// </summary>
    private IEnumerator DelayedCallCourutine(Action callBack, float delay)
    {
        if ((double)Time.timeScale > 0.0)
        {
            yield return (object)new WaitForSeconds(delay);
        }
        else
        {
            yield return (object)this.StartCoroutine(Tools.WaitForRealSeconds(delay));
        }
        callBack();
    }

    /// <summary>
    /// Polls every 0.1 s until an object named "ruin_01" exists, then shows the arrow on it with
    /// InitManuall.
    /// </summary>
    public void ShowArrowOnFirstRuin()
    {
        GameObject ruin = GameObject.Find("ruin_01");
        if ((UnityEngine.Object)ruin == (UnityEngine.Object)null)
        {
            this.DelayedCall(new Action(this.ShowArrowOnFirstRuin), 0.1f);
        }
        else
        {
            this.arrowControl.gameObject.SetActive(true);
            this.arrowControl.InitManuall(ruin, "up", 50f, true);
        }
    }
    /// <summary>
    /// Same polling as ShowArrowOnFirstRuin, for the object named "ruin_with_card".
    /// </summary>
    public void ShowArrowOnRuinWithCard()
    {
        GameObject ruin = GameObject.Find("ruin_with_card");
        if ((UnityEngine.Object)ruin == (UnityEngine.Object)null)
        {
            this.DelayedCall(new Action(this.ShowArrowOnRuinWithCard), 0.1f);
        }
        else
        {
            this.arrowControl.gameObject.SetActive(true);
            this.arrowControl.InitManuall(ruin, "up", 50f, true);
        }
    }

    private void InitBattle0()
    {
        Battle0Controller.Instance.Init();
    }

    /// <summary>
    /// Scene-load hook. RadarScene resumes battle tutorial 1, and the main menu resumes tutorial 2
    /// or 3 or else hides the tutorial loading panel. The defense editor starts the DEFENSE
    /// tutorial if the player has not finished it, first ending GO_TO_DEFENSE if that one is
    /// running.
    /// </summary>
    public void OnLevelWasLoadedEx(string sceneName)
    {
        // Any drag in progress is cleared on every scene load.
        CameraControl.DRAGGING = false;
        if (sceneName == "BattleEditor")
        {
            TutorialManager.AFTER_LOGIN_GO_TO_MAP = false;
        }
        else if (sceneName == "RadarScene")
        {
            if (this.activeBattleTutorial == 1)
                this.ContinueMandatoryTutorialFromMenu();
        }
        else if (sceneName == "MainMenuSceneAndroid")
        {
            if (this.activeBattleTutorial == 2)
            {
                this.ContinueMandatoryTutorialFromMenu();
            }
            else if (this.activeBattleTutorial == 3)
            {
                this.ContinueMandatoryTutorialFromMenu();
            }
            else if ((UnityEngine.Object)ConnectionManager.Instance != (UnityEngine.Object)null && (UnityEngine.Object)ConnectionManager.Instance.loadingPanelForTutorial != (UnityEngine.Object)null)
            {
                ConnectionManager.Instance.loadingPanelForTutorial.SetActive(false);
            }
        }
        else if (sceneName == "DefenseEditorAndroid")
        {
            if (!PlayerManager.Instance.player.contextTutorials.Contains(ContextTutorials.DEFENSE.ToString().ToLower()))
            {
                if (this._activeContextTutorial == ContextTutorials.GO_TO_DEFENSE)
                    this.ForceEndContextualTutorial();
                this.StartContextTutorial(ContextTutorials.DEFENSE);
            }
        }
        // Runs after the branch above, so a DEFENSE tutorial started just now, or one that was
        // already running, gets the new scene's TutBlocker and full input blocking.
        if (this.activeContextTutorial == ContextTutorials.DEFENSE && sceneName == "DefenseEditorAndroid")
        {
            this.BlockerBattle = UIManager.instance.canvas.transform.Find("TutBlocker").gameObject;
            this.BlockerBattle.SetActive(true);
            this.block3dActions = true;
            this.blocker.SetActive(true);
        }
        // During the cinematic every scene runs at 0.9 time scale; the battle scene schedules
        // Battle0 init 0.3 s later and counts the entry, and the radar scene counts its entry.
        if (this.active)
        {
            Time.timeScale = 0.9f;
            if (this.callbackWhenSceneLoaded != null)
            {
                this.callbackWhenSceneLoaded();
                this.callbackWhenSceneLoaded = (Action)null;
            }
            if (sceneName == "BattleEditor")
            {
                MegaManager.Instance.DelayedCall(new Action(this.InitBattle0), 0.3f);
                ++this.battleEntered;
            }
            else if (sceneName == "RadarScene")
            {
                ++this.radarEntered;
            }
        }
        else if (this.runPvEStartCommand)
        {
            this.runPvEStartCommand = false;
            this.StartCoroutine(this.SendSpecialCommand());
        }
    }

    /// <summary>
    /// After 0.1 s, sends a PvE start with a clone of the player's first titan given uid "1";
    /// CURRENT_LOADED_LEVEL must hold an integer string here, such as the level id stored by
    /// GoToBattleAndPrepare, or int.Parse throws.
    /// </summary>
    private IEnumerator SendSpecialCommand()
    {
        yield return (object)new WaitForSeconds(0.1f);
        Titan tit = PlayerManager.Instance.player.GetFirstTitan().Clone();
        tit.uid = "1";
        List<Titan> lt = new List<Titan>();
        lt.Add(tit);
        CommandManager.Instance.SendPVEStartCommand(int.Parse(UIAndCreationControl.CURRENT_LOADED_LEVEL), lt, true);
    }

    public static float TypingDelayBetweenChars;

    /// <summary>
    /// Number of app sessions, read and incremented in Start and persisted under "sessionNumber".
    /// </summary>
    public int sessionNumber;
}
