/*
 * Runs the single-player map screen: LoadScene turns level data into ruin objects grouped into
 * sector objects, picks the ruin to play next and shows its sector. Sector changes from the
 * buttons, from swipes in Update or from ChangeSector hide the old sector and its panel3D child,
 * show the new one, turn the planet, and refresh the lock, boss, line and reward displays.
 * RefreshInfo keeps the selected ruin inside the visible sector and fills the battle button and
 * reward panel from it. BattlePressed then starts a battle directly, opens the team popup, or
 * shows a video ad first. The static ruins list and the GlobalVariables autobattle fields carry
 * state between these steps and across scene loads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using SimpleJSON;

public class SingleMapController : MenuPanelController
{
    public static bool WAS_CONQUERED = false;
    public static int WAS_BOSS_KILLED = 0;

    public GameObject[] canvasesToTurnOff;

    /// <summary>
    /// Read on every access. _currentSectorId is zero-based and is compared with lastSector - 1, so
    /// this acts as the one-based number of the final sector.
    /// </summary>
    public int lastSector { get { return GameDataManager.Instance.GetLastSector(); } }
    public GameObject canvas3D;
    /// <summary>
    /// Shown by ManageBosses only when the boss ruin of the visible sector is completed.
    /// </summary>
    public GameObject defetadhf;

    public Image bossImage;
    public GameObject bossGlowImageObj;
    /// <summary>
    /// Indexed by bossId - 1, so the sprite for boss id 1 sits at index 0.
    /// </summary>
    public SpriteHolder[] bossesHolder;

    public GameObject buttonSectorNext;
    public GameObject buttonSectorBack;

    public GameObject locked;

    public Transform planet;
    public GameObject panel3D;
    public GameObject sector;

    public GameObject completedLevelEffectPrefab;
    public GameObject medalPrefab;
    public GameObject ruinFinishedPrefab;
    public GameObject ruinNOTFinishedPrefab;

    public GameObject ruinIconPrefab;

    public GameObject arrowPrefab;
    public GameObject effectCurrentRuinPrefab;
    public GameObject bossIconPrefab;
    public GameObject artifactToolTipPrefab;
    public GameObject pieceTooltipPrefab;

    /// <summary>
    /// Non-null while the team popup is open; Update ignores swipes during that time.
    /// </summary>
    public GameObject selectTeamPopup { get; private set; }
    public GameObject ruinLockedPopup;

    public Text sectorNumberText;
    public Text sectorNameText;

    public BoosterTimer boosterTimer;

    /// <summary>
    /// Set once a swipe changes sector and cleared when the touch ends, so one drag moves at most
    /// one sector.
    /// </summary>
    bool _waitToTapUp = false;
    GameObject arrow;

    public ForgeRewardInfoPopup ForgeRewardInfoPopup;
    /// <summary>
    /// While true, Update only waits for a single-finger release to hide the speech panel and skips
    /// all swipe handling.
    /// </summary>
    bool _sectorPresentation = false;

    /// <summary>
    /// One entry per sector in creation order, paired with its display name; the index matches
    /// _currentSectorId and the matching child index of panel3D.
    /// </summary>
    private List<KeyValuePair<GameObject, string>> _sectors = new List<KeyValuePair<GameObject, string>>();

    public static SingleMapController instance;

    /// <summary>
    /// Filled in LoadScene in levelArtifacts key order; several methods index it with levelId - 1,
    /// which assumes level id n sits at index n - 1.
    /// </summary>
    public static List<RuinInfo> ruins = new List<RuinInfo>();

    /// <summary>
    /// The ruin whose rewards and battle button are shown; RefreshInfo may replace it when it lies
    /// outside the visible sector.
    /// </summary>
    private RuinInfo _selectedRuin;
    /// <summary>
    /// The ruin to play next, chosen once in LoadScene from the completed levels.
    /// </summary>
    private RuinInfo _currentRuin;

    public GameObject dummyTutButton;
    private GameObject eff;

    public Button btnBattle;

    public GameObject rootRewards;
    public GameObject prefabRewards;

    public Text lblLevelName;

    /// <summary>
    /// Zero-based; sector numbers in level data are this value plus one.
    /// </summary>
    public int _currentSectorId { get; private set; }

    public GameObject HomeButtonGlowGO;
    public GameObject BattleButtonGlowGO;
    public GameObject MenuBadgeGO;
    public Text MenuBadgeTxt;
    /// <summary>
    /// Time at which the free forge package becomes ready. 0 means not yet set, and -1 marks that
    /// Update has already raised the badge for it.
    /// </summary>
    private int _freeForgePackageEndTs = 0;

    private int _badgeNumber = 0;

    protected override void OnDestroyInternal()
    {
        canvas3D = null;
        defetadhf = null;
        bossGlowImageObj = null;
        buttonSectorNext = null;
        buttonSectorBack = null;

        locked = null;
        planet = null;
        panel3D = null;
        sector = null;

        completedLevelEffectPrefab = null;
        medalPrefab = null;
        ruinFinishedPrefab = null;
        ruinNOTFinishedPrefab = null;
        ruinIconPrefab = null;
        arrowPrefab = null;
        effectCurrentRuinPrefab = null;
        bossIconPrefab = null;
        selectTeamPopup = null;
        ruinLockedPopup = null;
        sectorNumberText = null;
        sectorNameText = null;
        arrow = null;

        eff = null;

        CleanUpUtils.CleanUp(ref bossesHolder);
        CleanUpUtils.CleanUp(ref bossImage);
        CleanUpUtils.CleanUp(ref canvasesToTurnOff);
        CleanUpUtils.CleanUp(ref ruins);

        if (MegaManager.Instance != null)
            MegaManager.Instance.callerPanel = null;

        // Clears the static reference only when it still points to this controller, so a newer
        // instance set in its own Awake stays in place.
        if (instance == this)
            instance = null;

        _selectedRuin = null;
        boosterTimer = null;
    }

    void OnEnable()
    {
        // While the panel is enabled, the return handler routes the back action to Home.
        ReturnHandlersManager.RegisterHandler(ClossePressedHandler);
    }

    void OnDisable()
    {
        ReturnHandlersManager.UnRegisterHandler(ClossePressedHandler);
    }

    public bool ClossePressedHandler()
    {
        Home();
        return true;
    }

    /// <summary>
    /// Hides the listed canvases, loads the popup prefab under canvas3D and resets its
    /// RectTransform. The zero anchored position and size delta together with unit scale make it
    /// fill its parent. The hidden canvases are then handed to the popup's Init.
    /// </summary>
    public void StartSelectTeamPopup(RuinInfo selectedRuinInfo)
    {
        foreach (GameObject c in canvasesToTurnOff)
            c.SetActive(false);

        var tmpObj = GenericSingleton<CachingLoader>.Instance.Load<GameObject>("NewUI/PopupSelectTeam");
        selectTeamPopup = ObjectsInstantiator.LoadObject(tmpObj);

        selectTeamPopup.transform.SetParent(canvas3D.transform);

        selectTeamPopup.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
        selectTeamPopup.GetComponent<RectTransform>().sizeDelta = Vector2.zero;
        selectTeamPopup.transform.localScale = Vector3.one;
        selectTeamPopup.transform.localRotation = Quaternion.Euler(0, 0, 0);

        selectTeamPopup.GetComponent<SelectTeamPopupControl_NEW>().Init(selectedRuinInfo, canvasesToTurnOff);
    }

    void Update()
    {
        // Once the stored end time passes, the badge count goes up by one. Setting -1 makes the >
        // 0 test fail on later frames, so this runs only once.
        if (_freeForgePackageEndTs > 0 && _freeForgePackageEndTs <= Utils.GetTimestamp())
        {
            _freeForgePackageEndTs = -1;
            _badgeNumber++;
            MenuBadgeTxt.text = _badgeNumber.ToString();
            MenuBadgeGO.SetActive(true);
            HomeButtonGlowGO.SetActive(true);
            BattleButtonGlowGO.SetActive(false);
        }

        if (_sectorPresentation)
        {
            // Only a single-touch release dismisses the presentation; the early return below keeps
            // swipes from also changing sector.
            if (Input.touchCount == 1)
            {
                if (Input.GetTouch(0).phase == TouchPhase.Ended)
                {
                    BoobsSpeachControl.instance.Hide();
                    _sectorPresentation = false;
                }
            }

            return;
        }

        // Swipes are disabled while the team popup exists or a battle tutorial step is active.
        if (selectTeamPopup != null || TutorialManager.instance.activeBattleTutorial != 0)
            return;

        if (_waitToTapUp == false && Input.touchCount > 0)
        {
            // deltaPosition is the movement since the last frame, so a leftward move of 60 pixels
            // or more within one frame goes to the next sector. Example: with lastSector 3 and
            // _currentSectorId 2, the swipe is ignored.
            if (Input.GetTouch(0).deltaPosition.x <= -60)
            {
                if (_currentSectorId == lastSector - 1)
                {
                    return;
                }
                _waitToTapUp = true;
                ChangeSectorPressed(true);
            }
            else if (_waitToTapUp == false && Input.touchCount > 0)
            {
                // A rightward move of 60 pixels or more goes back a sector, except from the first
                // sector (id 0).
                if (Input.GetTouch(0).deltaPosition.x >= 60)
                {
                    if (_currentSectorId == 0)
                    {
                        return;
                    }
                    _waitToTapUp = true;
                    ChangeSectorPressed(false);
                }
            }
        }

        // Releasing the finger re-arms swipe detection.
        if (_waitToTapUp && Input.touchCount > 0)
        {
            if (Input.GetTouch(0).phase == TouchPhase.Ended)
            {
                _waitToTapUp = false;
            }
        }
    }

    public override void Init3D()
    {
    }

    public override bool CanUpgrade()
    {
        return true;
    }

    public override void Unload3D()
    {
    }

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        Time.timeScale = 1;
        // initialized stays false while LoadScene and the badge setup run, and becomes true only
        // after they finish.
        initialized = false;
        MegaManager.Instance.topBar.HideLeftInfo();
        MegaManager.Instance.topBar.UpdatePlayerIcon();
        MegaManager.Instance.topBar.ShowPlayerInfo(false);
        ChatManager.Instance.Hide();
        showUpgradePopup = true;
        LoadScene();
        ruinLockedPopup.SetActive(false);
        RefreshBars();
        SetBadgeValue();

        initialized = true;

        // Autobattle return. The ruin of the stored level id is selected again (index levelId - 1)
        // and the team popup is opened. Next, the stored titans are force-selected, and the
        // autobattle data is cleared so this runs only once. ContinueSelectTitan must come first
        // because it creates selectTeamPopup.
        if (GlobalVariables.AUTOBATTLE && GlobalVariables.ruinLevelGenerationData != null)
        {
            _selectedRuin = ruins[GlobalVariables.ruinLevelGenerationData.levelId - 1];
            ContinueSelectTitan();

            SelectTeamPopupControl_NEW tmpTeam = selectTeamPopup.GetComponent<SelectTeamPopupControl_NEW>();
            for (int i = 0, length = GlobalVariables.SELECTED_TITANS.Length; i < length; i++)
            {
                tmpTeam.ForceSelectTitan(GlobalVariables.SELECTED_TITANS[i]);
            }

            RemoveAutoBattleInfo();
        }
    }

    private void SetBadgeValue()
    {
        // The badge sums just-unlocked pilot skills, free forge counts, modified collections and
        // claimable goals in four categories. Example: 2 skills + 1 free box + 0 collections + 3
        // goals = 6.
        _badgeNumber = 0;
        Player player = PlayerManager.Instance.player;
        foreach (PlayerPilot pilot in player.pilots.Values)
        {
            _badgeNumber += pilot.justUnlockedSkills.Count;
        }
        foreach (int free in player.forge.free.Values)
        {
            _badgeNumber += free;
        }
        _badgeNumber += player.modifiedCollections.Count;

        _badgeNumber += GoalsManager.instance.GetNumberOfReadyToClaimGoals(GoalCategory.BATTLE, GoalCategory.UPGRADE, GoalCategory.TITANS, GoalCategory.DAILY);

        // With any badge, the menu badge and home glow are shown and the battle glow is hidden;
        // with none, the reverse.
        bool hasBadges = (_badgeNumber > 0);

        MenuBadgeGO.SetActive(hasBadges);
        HomeButtonGlowGO.SetActive(hasBadges);
        BattleButtonGlowGO.SetActive(!hasBadges);

        if (hasBadges)
        {
            MenuBadgeTxt.text = _badgeNumber.ToString();
        }

        // The ready time is the stored "forge_1" search timestamp plus the wait time of the
        // current free forge box. Example: 1000 + 3600 gives 4600, and Update raises the badge
        // once the current timestamp reaches 4600.
        ForgeCost forgeCost = GameDataManager.Instance.forgeBoxes[player.GetCurrentFree()].forgeCost;
        int freeSearchTimestamp = player.objTimestamps["forge_1"].AsInt;
        _freeForgePackageEndTs = freeSearchTimestamp + forgeCost.waitTime;
    }

    public override InfoPanelType GetInfoPanelType()
    {
        return InfoPanelType.MAIN_MENU;
    }

    public override void Init()
    {
        Debug.LogError("INIT");
    }

    public override void UpgradeStarted()
    {
    }

    public override void UpgradePreFinished()
    {
    }

    public void Home()
    {
        SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
        HomePressed();
    }

    public override bool HomePressed()
    {
        // During a tutorial, Home does nothing but still reports true.
        if (TutorialManager.instance.active)
        {
            return true;
        }
        // Autobattle data is cleared so that coming back to the map does not restart it. The scene
        // change itself runs later, as the loading panel callback.
        RemoveAutoBattleInfo();
        UILoadingPanelControl.instance.callback = goToMainMenu;
        UILoadingPanelControl.instance.showHide(true);
        UILoadingPanelControl.SHOW_ON_LOAD = true;
        return true;
    }

    private void RemoveAutoBattleInfo()
    {
        GlobalVariables.SELECTED_TITANS = null;
        GlobalVariables.ruinLevelGenerationData = null;
        GlobalVariables.AUTOBATTLE = false;
    }

    public void goToMainMenu()
    {
        MegaManager.Instance.topBar.DeactivateBuildingInfo();
        SoundManager.instance.CallBeforeLoadLevel();
        ConnectionManager.Instance.LoadLevelWithIndicator("MainMenuSceneAndroid");
    }

    public void OpenForgeRewardInfoPopup(MapRewardsType rewardType, Vector3 worldPos, int forgeBox, int count)
    {
        ForgeRewardInfoPopup.Open(rewardType, worldPos, forgeBox, count);
    }

    public override void PopupOpened()
    {
    }

    public override void PopupClosed()
    {
        // Refreshes the counters that I pay with diamonds
        MegaManager.Instance.topBar.UpdateTopBar();
    }

    public override void OnExit()
    {
    }

    public void HomeResult(bool b)
    {
        if (b)
        {
            ConnectionManager.Instance.BackToMenu();
        }
    }

    public override void UpgradeFinished()
    {
    }

    /// <summary>
    /// Ignores both arguments and compares two fresh random values in 0..9, so a sort using it
    /// gives a random order; equal draws return 0.
    /// </summary>
    public int CompareRandomInts(int a, int b)
    {
        return UnityEngine.Random.Range(0, 10).CompareTo(UnityEngine.Random.Range(0, 10));
    }

    /// <summary>
    /// Orders ruins by the distance of their local position from the parent origin, nearest first.
    /// </summary>
    public int CompareRuinsPosition(RuinInfo ar, RuinInfo br)
    {
        Vector3 aposition = ar.transform.localPosition;
        float a = aposition.magnitude;
        Vector3 bposition = br.transform.localPosition;
        float b = bposition.magnitude;
        return a.CompareTo(b);
    }

    /// <summary>
    /// Spawns the completion effect at the ruin, waits 0.5 s, then re-initialises the ruin as
    /// completed with the given medal count, and finally waits a further 0.3 s.
    /// </summary>
    private IEnumerator CenterCameraOnThisRuin(GameObject obj, RuinInfo ri, int medals, int aId, int aSector, JSONClass json, LevelGeneratorData lvl, bool isBoss, int bossId)
    {
        GameObject effect = ObjectsInstantiator.LoadObject(completedLevelEffectPrefab, obj.transform.position, completedLevelEffectPrefab.transform.rotation);

        yield return new WaitForSeconds(0.5f);

        ri.Init(" ", aId, aSector, json, lvl, true, medals, isBoss, bossId);

        yield return new WaitForSeconds(0.3f);
    }

    /// <summary>
    /// Steps the sector index with wrap-around: next from the last index goes to 0, and back from 0
    /// goes to Count - 1. The planet turns 68 degrees about Y per sector; for example, id 2 gives
    /// 136.
    /// </summary>
    public void ChangeSectorPressed(bool next)
    {
        if (next)
        {
            SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
        }
        else
        {
            SoundManager.instance.PlayClick(ButtonClicks.BACK);
        }

        _sectors[_currentSectorId].Key.SetActive(false);
        panel3D.transform.GetChild(_currentSectorId).gameObject.SetActive(false);

        if (next)
        {
            _currentSectorId++;

            if (_currentSectorId > _sectors.Count - 1)
            {
                _currentSectorId = 0;
            }
        }
        else
        {
            _currentSectorId--;

            if (_currentSectorId < 0)
            {
                _currentSectorId = _sectors.Count - 1;
            }
        }

        _sectors[_currentSectorId].Key.SetActive(true);
        panel3D.transform.GetChild(_currentSectorId).gameObject.SetActive(true);
        _sectors[_currentSectorId].Key.GetComponent<SectorControl>().Init();

        planet.localRotation = Quaternion.Euler(new Vector3(0, 68f * _currentSectorId, 270f));

        // ManageLock must run before ManageBosses, because the boss colour reads
        // locked.activeSelf.
        MangeButtonsNextandBack();

        ManageLock();
        ManageBosses();

        sectorNameText.text = _sectors[_currentSectorId].Value;

        SelectRandomAmbient.instance.Init();

        DrawLines();

        RefreshInfo();
    }

    private void ManageLock()
    {
        // Inactive sectors take their ruins out of the hierarchy, so activeInHierarchy limits the
        // check to the visible sector. The sector counts as locked when none of its ruins is
        // completed or is the current ruin.
        bool allLocked = true;
        foreach (RuinInfo ri in ruins)
        {
            if ((ri.completed || ri == _currentRuin) && ri.gameObject.activeInHierarchy)
            {
                allLocked = false;
                break;
            }
        }

        locked.SetActive(allLocked);
    }

    private void ManageBosses()
    {
        foreach (RuinInfo ri in ruins)
        {
            if (ri.isBoss && ri.gameObject.activeInHierarchy)
            {
                // The boss is drawn black when the sector is locked, grey when defeated and white
                // otherwise. Only the first active boss ruin found is used.
                bossImage.color = (locked.activeSelf == true ? Color.black : (ri.completed ? Color.grey : Color.white)); ;
                bossImage.sprite = bossesHolder[ri.bossId - 1].Sprite;
                UIHelper.SetNativeSizeEx(bossImage, EUIHelperImageSize.NativeSize);
                defetadhf.SetActive(ri.completed);

                // Boss ids 6, 12 and 15 are placed higher (y 90.94); every other boss uses y 3.
                bossImage.GetComponent<RectTransform>().anchoredPosition = new Vector2(188f, ((ri.bossId == 6) || (ri.bossId == 12) || (ri.bossId == 15)) ? 90.94f : 3f);

                bossImage.gameObject.SetActive(true);
                bossGlowImageObj.SetActive(true);
                return;
            }
        }

        defetadhf.SetActive(false);
        bossImage.gameObject.SetActive(false);
        bossGlowImageObj.SetActive(false);
    }

    private void MangeButtonsNextandBack()
    {
        // On the final sector only back is shown, on the first only next, and both appear in
        // between.
        if (_currentSectorId == lastSector - 1)
        {
            buttonSectorNext.SetActive(false);
            buttonSectorBack.SetActive(true);
        }
        else if (_currentSectorId == 0)
        {
            buttonSectorNext.SetActive(true);
            buttonSectorBack.SetActive(false);
        }
        else
        {
            buttonSectorNext.SetActive(true);
            buttonSectorBack.SetActive(true);
        }
    }

    /// <summary>
    /// Takes a one-based sector number; for example, 3 selects _currentSectorId 2. It then does the
    /// same refresh sequence as ChangeSectorPressed.
    /// </summary>
    public void ChangeSector(int sector)
    {
        _sectors[_currentSectorId].Key.SetActive(false);
        panel3D.transform.GetChild(_currentSectorId).gameObject.SetActive(false);

        _currentSectorId = sector - 1;

        _sectors[_currentSectorId].Key.SetActive(true);
        panel3D.transform.GetChild(_currentSectorId).gameObject.SetActive(true);
        _sectors[_currentSectorId].Key.GetComponent<SectorControl>().Init();

        planet.localRotation = Quaternion.Euler(new Vector3(0, 68f * _currentSectorId, 270f));

        MangeButtonsNextandBack();

        ManageLock();
        ManageBosses();

        sectorNameText.text = _sectors[_currentSectorId].Value;

        SelectRandomAmbient.instance.Init();

        DrawLines();

        RefreshInfo();
    }

    public void LoadScene()
    {
        if (TutorialManager.instance.activeBattleTutorial == 4)
        {
            dummyTutButton.SetActive(true);
        }

        // With multi-touch off, Update can rely on GetTouch(0) as the only finger.
        Input.multiTouchEnabled = false;
        JSONClass maps = GameDataManager.Instance.singleMap[GlobalVariables.Map.PVE_MODE];

        // Maps level id to the stored value for completed levels; LoadScene passes that value to
        // RuinInfo.Init as the medal count.
        ObmelorDictionary<PVEMode, ObmelorDictionary<int, int>> completedLevels = new ObmelorDictionary<PVEMode, ObmelorDictionary<int, int>>();
        completedLevels[PVEMode.NORMAL] = PlayerManager.Instance.player.availablePveMaps[PVEMode.NORMAL];
        completedLevels[PVEMode.ELITE] = PlayerManager.Instance.player.availablePveMaps[PVEMode.ELITE];

        int mapIndex = 0;
        int sectorUsedPos = 0;

        GameObject auxSector = null;
        ruins = new List<RuinInfo>();
        RuinInfo currentSelectedRuin = null;

        int lastLevel = 1;
        int lastPosition = 0;

        JSONClass data = new JSONClass();

        // mapIndex walks the JSON map array alongside the levelArtifacts keys, so both must list
        // levels in the same order.
        foreach (int v in GameDataManager.Instance.levelArtifacts[GlobalVariables.Map.PVE_MODE].Keys)
        {
            JSONClass json = maps[mapIndex].AsObject;

            int bossId = 0;
            if (json["boss"] != null)
            {
                bossId = json["boss"].AsInt;
            }

            bool isBoss = (bossId > 0);

            LevelGeneratorData lvl = GameDataManager.Instance.levelGeneratorData[GlobalVariables.Map.PVE_MODE][v];

            // Completed levels use the finished-ruin prefab and the others use the unfinished one.
            GameObject obj = ObjectsInstantiator.LoadObject(completedLevels[GlobalVariables.Map.PVE_MODE].ContainsKey(lvl.levelId) == true ? ruinFinishedPrefab : ruinNOTFinishedPrefab);

            RuinInfo ri = obj.GetComponent<RuinInfo>();
            ruins.Add(ri);

            ri.Init(" ", v, lvl.sector, json, lvl, completedLevels[GlobalVariables.Map.PVE_MODE].ContainsKey(lvl.levelId), completedLevels[GlobalVariables.Map.PVE_MODE].ContainsKey(lvl.levelId) ? completedLevels[GlobalVariables.Map.PVE_MODE][lvl.levelId] : 0, isBoss, bossId);

            // A new sector starts whenever a ruin's level exceeds the previous one, and always for
            // the first ruin. Example: levels 1,1,1,2,2 give two sectors, with slot positions
            // 0,1,2 and then 0,1. Only the first sector is made active and initialised here.
            if (ri.level > lastLevel || mapIndex == 0)
            {
                lastPosition = 0;
                lastLevel = ri.level;

                auxSector = ObjectsInstantiator.LoadObject(sector, Vector3.zero, Quaternion.identity) as GameObject;
                auxSector.transform.SetParent(sector.transform.parent);
                auxSector.transform.localPosition = Vector3.zero;
                auxSector.transform.localScale = Vector3.one;
                auxSector.SetActive(mapIndex == 0);
                auxSector.GetComponent<SectorControl>().id = sectorUsedPos;
                if (mapIndex == 0)
                    auxSector.GetComponent<SectorControl>().Init();

                _sectors.Add(new KeyValuePair<GameObject, string>(auxSector, lvl.sectorName));

                sectorUsedPos++;
            }

            // Each ruin goes into the next child slot of its sector, and that slot is moved to the
            // level's map position. A sector template therefore needs at least as many children as
            // its level has ruins.
            obj.transform.SetParent(auxSector.transform.GetChild(lastPosition));

            auxSector.transform.GetChild(lastPosition).localPosition = lvl.pveMapPosition;

            obj.transform.localPosition = Vector3.zero;
            // Bosses are scaled 1.6 and other ruins 1.1; each ruin gets a random turn about the
            // vertical axis.
            obj.transform.localScale = new Vector3(1, 1, 1) * (isBoss ? 1.6f : 1.1f);
            obj.transform.rotation = Quaternion.Euler(-90, UnityEngine.Random.Range(0f, 360f), 0);

            ri.mySector = auxSector.transform;

            // Only keys 1 and 3 get fixed object names; every other ruin keeps its instantiated
            // name.
            if (v == 1)
            {
                obj.name = "ruin_01";
            }
            else if (v == 3)
            {
                obj.name = "ruin_02";
            }

            // After the loop, this holds the last completed ruin in iteration order.
            if (completedLevels[GlobalVariables.Map.PVE_MODE].ContainsKey(lvl.levelId))
            {
                currentSelectedRuin = ri;
            }

            mapIndex++;
            lastPosition++;
        }

        // In autobattle, the ruin before the replayed level (index levelId - 2) is used, or null
        // for level 1. The step below then lands on the replayed level itself. Example: levelId 4
        // picks ruins[2], so ruins[3] becomes current.
        if (GlobalVariables.AUTOBATTLE && GlobalVariables.ruinLevelGenerationData != null)
        {
            currentSelectedRuin = GlobalVariables.ruinLevelGenerationData.levelId > 1 ? ruins[GlobalVariables.ruinLevelGenerationData.levelId - 2] : null;
        }

        int initialSecterLoaded = 1;

        // If nothing is completed, the first ruin becomes current. Otherwise the ruin after the
        // last completed one does, or the last ruin when every level is done. The ruin's level is
        // then used as the sector number to open.
        if (currentSelectedRuin == null)
        {
            _currentRuin = ruins[0];

            ButtonPressed(_currentRuin);

            initialSecterLoaded = _currentRuin.level;

            sectorNameText.text = _sectors[0].Value;
        }
        else
        {
            int index = ruins.IndexOf(currentSelectedRuin);

            if (index < ruins.Count - 1)
            {
                _currentRuin = ruins[index + 1];
                ButtonPressed(_currentRuin);
                initialSecterLoaded = _currentRuin.level;
            }
            else if (index == ruins.Count - 1)
            {
                _currentRuin = ruins[index];
                ButtonPressed(_currentRuin);
                initialSecterLoaded = _currentRuin.level;
            }
        }

        // A level chosen elsewhere overrides which sector opens first.
        if (GlobalVariables.Map.SELECTED_LEVEL != null)
        {
            initialSecterLoaded = GlobalVariables.Map.SELECTED_LEVEL.sector;
        }

        // Sector 1 is already active from creation, so only other sectors need switching.
        if (initialSecterLoaded != 1)
        {
            ChangeSector(initialSecterLoaded);
        }

        DrawLines();
        ManageLock();
        ManageBosses();
        MangeButtonsNextandBack();
        SelectRandomAmbient.instance.Init();

        _sectorPresentation = false;

        // The presentation for a sector above 1 plays once. Its key, such as
        // "sector_3_presentation", is stored on the player and sent by command so it is not shown
        // again. The flag makes Update wait for a tap before allowing swipes.
        if (initialSecterLoaded > 1)
        {
            Player player = PlayerManager.Instance.player;
            string sectorPresentationKey = ("sector_" + initialSecterLoaded + "_presentation");
            if (!player.contextTutorials.Contains(sectorPresentationKey))
            {
                _sectorPresentation = true;
                BoobsSpeachControl.instance.Init(initialSecterLoaded, true);
                CommandManager.Instance.SendTutorialEndCommand(sectorPresentationKey);
                player.contextTutorials.Add(sectorPresentationKey);
            }
        }

        RefreshInfo();
    }

    /// <summary>
    /// The highlight effect is created lazily, then moved into the selected ruin's slot at a fixed
    /// scale of 1.81.
    /// </summary>
    private void UpdatePositionEffect()
    {
        if (eff == null)
        {
            CreateArrow();
        }

        eff.transform.parent = _selectedRuin.transform.parent;
        eff.transform.position = _selectedRuin.transform.position;
        eff.transform.localScale = (Vector3.one * 1.81f);
        eff.transform.localRotation = Quaternion.Euler(Vector3.zero);
    }

    private void CreateArrow()
    {
        if (_selectedRuin == null)
        {
            return;
        }
        eff = ObjectsInstantiator.LoadObject(effectCurrentRuinPrefab, Vector3.zero, Quaternion.identity);
    }

    /// <summary>
    /// The medal is parented to the panel3D child for the ruin's sector (level - 1), and MedalPvE
    /// follows the ruin's transform.
    /// </summary>
    public GameObject CreateMedal(RuinInfo r)
    {
        GameObject medal = ObjectsInstantiator.LoadObject(medalPrefab, Vector3.zero, Quaternion.identity);
        medal.transform.SetParent(instance.panel3D.transform.GetChild(r.level - 1));
        medal.transform.localScale = Vector3.one;
        medal.GetComponent<MedalPvE>().target = r.transform;
        medal.GetComponent<MedalPvE>().updatePosition(false);
        medal.SetActive(true);
        return medal;
    }

    /// <summary>
    /// Collects the completed ruins that share the given ruin's level.
    /// </summary>
    public List<RuinInfo> GetMyLevelAllRuinsCompleted(RuinInfo ruin)
    {
        List<RuinInfo> allRuins = new List<RuinInfo>();
        foreach (RuinInfo r in ruins)
        {
            if (r.level == ruin.level && r.completed)
            {
                allRuins.Add(r);
            }
        }
        return allRuins;
    }

    /// <summary>
    /// A ruin ends its sector when it is the final level overall, or when the next ruin (index
    /// levelId) has a higher level. Example: with levels 1,1,2, the ruin with levelId 2 sees
    /// ruins[2].level 2 &gt; 1, so it is last in its sector.
    /// </summary>
    private bool IsLastRuin(RuinInfo r)
    {
        if (r.levelId == ruins.Count)
        {
            return true;
        }
        if (ruins[r.levelId - 1 + 1].level > r.level)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Lines join consecutive ruins within a sector only; the last ruin of each sector gets no line
    /// to the next sector.
    /// </summary>
    private void DrawLines()
    {
        foreach (RuinInfo r in ruins)
        {
            if (IsLastRuin(r))
            {
                continue;
            }
            r.DrawLineToNextRuin(ruins);
        }
    }

    /// <summary>
    /// Finds the first ruin on the previous level and returns whether every ruin on that level is
    /// completed. It returns true when there is no previous level, as for level 1.
    /// </summary>
    public bool allPrevoiusLevelsCompleted(RuinInfo r)
    {
        foreach (RuinInfo ri in ruins)
        {
            if (ri.level == r.level - 1)
            {
                List<RuinInfo> allRuins = ri.GetMyLevelAllRuins(ruins);
                bool allCompleted = true;
                foreach (RuinInfo rini in allRuins)
                {
                    if (!rini.completed)
                    {
                        allCompleted = false;
                        break;
                    }
                }

                return allCompleted;
            }
        }
        return true;
    }

    public static bool allLevelsCompleted(RuinInfo r)
    {
        List<RuinInfo> allRuins = r.GetMyLevelAllRuins(ruins);
        bool allCompleted = true;
        foreach (RuinInfo ri in allRuins)
        {
            if (!ri.completed)
            {
                allCompleted = false;
                break;
            }
        }

        return allCompleted;
    }

    /// <summary>
    /// Like allLevelsCompleted, but ignores r itself, so it returns true when r is the only
    /// unfinished ruin on its level or none is.
    /// </summary>
    public bool allLevelsCompletedExceptThis(RuinInfo r)
    {
        List<RuinInfo> allRuins = r.GetMyLevelAllRuins(ruins);
        bool allCompleted = true;
        foreach (RuinInfo ri in allRuins)
        {
            if (ri != r && !ri.completed)
            {
                allCompleted = false;
                break;
            }
        }

        return allCompleted;
    }

    public void ButtonPressed(RuinInfo ruinInfo)
    {
        // The previous selection's light beam is hidden before switching.
        if (_selectedRuin != null)
        {
            _selectedRuin.ruinName.HideLightBeam();
        }

        _selectedRuin = ruinInfo;

        RefreshInfo();
    }

    public void RefreshInfo()
    {
        // If the selected ruin is outside the visible sector, the current ruin is used when it
        // belongs here; otherwise the sector's first level is used. Example: viewing sector 3 with
        // the selected ruin in sector 1 and the current ruin in sector 2 gives the first level of
        // sector 3.
        bool isSelectedRuinInCurrentSector = (_selectedRuin.levelData.sector == _currentSectorId + 1);

        LevelGeneratorData levelDataToUse = _selectedRuin.levelData;

        if (!isSelectedRuinInCurrentSector)
        {
            _selectedRuin.ruinName.HideLightBeam();

            if (_currentSectorId + 1 == _currentRuin.levelData.sector)
            {
                levelDataToUse = _currentRuin.levelData;
                _selectedRuin = _currentRuin;
            }
            else
            {
                levelDataToUse = GameDataManager.Instance.GetFirstLevelInSector(_currentSectorId + 1);
                _selectedRuin = ruins[levelDataToUse.levelId - 1];
            }
        }

        // The battle button is enabled only for levels the player can play; otherwise it gets the
        // shared disabled material.
        bool canBeUnlocked = PlayerManager.Instance.player.CanPlayLevel(levelDataToUse.levelId);

        btnBattle.enabled = canBeUnlocked;
        btnBattle.GetComponent<Image>().material = canBeUnlocked ? null : SharedImagesManagerEx.Instance.disabledUI as Material;

        // Light beam
        ruins[levelDataToUse.levelId - 1].ruinName.ShowLightBeam(canBeUnlocked);

        // DestroyImmediate removes the child at once, so deleting index 0 childCount times empties
        // the root.
        for (int i = 0, childCount = rootRewards.transform.childCount; i < childCount; i++)
        {
            UnityEngine.Object.DestroyImmediate(rootRewards.transform.GetChild(0).gameObject);
        }

        ObmelorDictionary<int, int> completeObmelor = PlayerManager.Instance.player.availablePveMaps[GlobalVariables.Map.PVE_MODE];
        Dictionary<MapRewardsType, Dictionary<int, int>> rewardsDict = new Dictionary<MapRewardsType, Dictionary<int, int>>();

        // A level never completed shows first-time rewards, and a completed one shows the repeat
        // rewards. The 100 percent rewards are added when the level is not completed or its stored
        // value is 0.
        if (!completeObmelor.ContainsKey(levelDataToUse.levelId))
        {
            AddRewards(rewardsDict, MapRewardsType.FIRST_TIME, levelDataToUse.levelId);
        }
        else
        {
            AddRewards(rewardsDict, MapRewardsType.ANY_OTHER, levelDataToUse.levelId);
        }

        if (!completeObmelor.ContainsKey(levelDataToUse.levelId) || completeObmelor[levelDataToUse.levelId] == 0)
        {
            AddRewards(rewardsDict, MapRewardsType.FOR_100_PERCENT, levelDataToUse.levelId);
        }

        // At most three reward entries are shown across all types, in dictionary enumeration
        // order. The break only leaves the inner loop, but later types add nothing once the limit
        // is reached.
        int prefabCount = 0;

        foreach (var dict in rewardsDict)
        {
            foreach (var values in dict.Value)
            {
                if (prefabCount < 3)
                {
                    prefabCount++;
                    GameObject prefab = ObjectsInstantiator.LoadObject(prefabRewards);
                    prefab.transform.SetParent(rootRewards.transform);
                    prefab.transform.localScale = Vector3.one * 0.37f;
                    prefab.transform.localRotation = Quaternion.identity;
                    prefab.transform.localPosition = Vector3.zero;
                    prefab.GetComponent<MapForgeReward>().ShowMapReward(dict.Key, values.Key, values.Value, canBeUnlocked);
                }
                else
                {
                    break;
                }
            }
        }

        lblLevelName.text = LocalizationManager.Instance.GetText("tid_radar_level_reward", levelDataToUse.levelCustomName);

        // The highlight effect is moved only when the level can be played.
        if (canBeUnlocked)
        {
            UpdatePositionEffect();
        }
    }

    /// <summary>
    /// Copies the level's forge packages for one reward type; a type with no packages is left out.
    /// A repeated package id in the list makes Dictionary.Add throw.
    /// </summary>
    private void AddRewards(Dictionary<MapRewardsType, Dictionary<int, int>> dict, MapRewardsType rewardType, int levelId)
    {
        List<KeyValuePair<int, int>> rewards = GameDataManager.Instance.mapRewardsData[rewardType][levelId].forge_packages;

        if (rewards.Count > 0)
        {
            Dictionary<int, int> rewardsPackages = new Dictionary<int, int>();
            foreach (KeyValuePair<int, int> pair in rewards)
            {
                rewardsPackages.Add(pair.Key, pair.Value);
            }

            dict.Add(rewardType, rewardsPackages);
        }
    }

    public void StartReload()
    {
        // Reloads the radar scene through the loading panel callback, the same way Home goes to
        // the main menu.
        UILoadingPanelControl.instance.callback = reloadScene;
        UILoadingPanelControl.instance.showHide(true);
        UILoadingPanelControl.SHOW_ON_LOAD = true;
    }

    public void reloadScene()
    {
        MegaManager.Instance.topBar.DeactivateBuildingInfo();
        SoundManager.instance.CallBeforeLoadLevel();
        ConnectionManager.Instance.LoadLevelWithIndicator("RadarScene");
    }

    public void ShowLockedRuin()
    {
        ruinLockedPopup.SetActive(true);
    }

    public void CloseLockedRuin()
    {
        ruinLockedPopup.SetActive(false);
    }

    /// <summary>
    /// Counts collected titans with armor above 0 and returns true only when exactly one remains.
    /// </summary>
    public bool OnlyOneNonDestroyedTitan()
    {
        Player player = PlayerManager.Instance.player;
        int titans = 0;

        foreach (Titan t in player.completedTitans.Values)
        {
            if (t.collected && t.armor > 0)
            {
                titans++;
            }
        }

        return (titans == 1);
    }

    public void BattlePressed()
    {
        SoundManager.instance.PlayClick(ButtonClicks.NORMAL);

        // For levels 1 to 5, a battle starts directly with no team popup while normal level 5 is
        // not completed and only one usable titan exists.
        if (_selectedRuin.levelId <= 5 && !PlayerManager.Instance.player.availablePveMaps[PVEMode.NORMAL].ContainsKey(5) && OnlyOneNonDestroyedTitan())
        {
            SoundManager.instance.playSound(Sounds.SID_BUTTON_ATTACK, false);
            ContinueBattlePressed();
        }
        else if (!PlayerManager.Instance.player.availablePveMaps[PVEMode.NORMAL].ContainsKey(GameDataManager.Instance.videoAdsConsts["level_unlock"].AsInt) || !PlayerManager.Instance.player.CanSeeAnAd("boosters"))
        {
            ContinueSelectTitan();
        }
        else
        {
            rootRewards.gameObject.SetActive(false);
            PopupManager.Instance.ShowVideoAdsBooster(delegate
            {
                rootRewards.gameObject.SetActive(true);
                ContinueSelectTitan();
            });
        }
    }

    public void ContinueSelectTitan()
    {
        RefreshBars();
        StartSelectTeamPopup(_selectedRuin);

        // After the popup is created for the selected ruin, the selection is reset to the current
        // ruin.
        ButtonPressed(_currentRuin);
    }

    public void ContinueBattlePressed()
    {
        RefreshBars();
        // Boss levels load as "boss" plus the boss id, and others load by their level id.
        if (_selectedRuin.isBoss)
        {
            UIAndCreationControl.CURRENT_LOADED_LEVEL = string.Format("boss{0}", _selectedRuin.bossId);
        }
        else
        {
            UIAndCreationControl.CURRENT_LOADED_LEVEL = _selectedRuin.levelId.ToString();
        }

        GlobalVariables.ruinLevelGenerationData = _selectedRuin.levelData;
        GlobalVariables.AUTOBATTLE = false;

        // The direct battle always uses titan "1" alone, both for the scene and for the start
        // command and analytics.
        GlobalVariables.SELECTED_TITANS = new Titan[] { PlayerManager.Instance.player.titans["1"] };

        CommandManager.Instance.SendPVEStartCommand(_selectedRuin.levelId, new List<Titan> { PlayerManager.Instance.player.titans["1"] });
        AnalyticsManager.Instance.BattleStart(_selectedRuin.levelId, new List<Titan> { PlayerManager.Instance.player.titans["1"] }, _selectedRuin.maxTitans);
        // The scene loads once the loading panel calls back.
        UILoadingPanelControl.instance.callback = this.goToBattleScene;
        UILoadingPanelControl.instance.showHide(true);
    }

    void goToBattleScene()
    {
        UILoadingPanelControl.SHOW_ON_LOAD = true;
        MegaManager.Instance.callerPanel = null;
        ConnectionManager.Instance.LoadLevelWithIndicator("BattleEditor");
    }

    public void RefreshBars()
    {
        // The booster timer is shown only while a damage boost exists and its end time is still in
        // the future.
        boosterTimer.gameObject.SetActive(PlayerManager.Instance.player.damageBoost != null && PlayerManager.Instance.player.damageBoost.end > Utils.GetTimestamp());
    }
}
