/*
 * Shows one titan in an assembler screen. Init receives a HangarController and a
 * TitanCollectionData and calls RefreshData. RefreshData builds a display Titan, copying xp and
 * parts from the player's owned titan when there is one and filling any missing part with a
 * minimum-stat piece. It then fills the stat labels, part cards, glow highlights, pilot bonuses
 * and level bar, and spawns the 3D model. RefreshData sets titan and realTitan, which
 * SetPilotBonus, SetLevelData, GoToFuser and OnPilotDetailsTouch read afterwards, so Init must run
 * first. The model comes from CachingLoader and is released by its URI in CleanUpTitan.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class NewAssemblerController : MonoBehaviour, IPilotsPanelReceiver {

    #region PUBLIC_VARIABLES

    // texts
    private const string IKey = "Assembler";

    public Text TitanStarsTxt;
    public Text RankTxt;
    public Text lblTitanName;
    public Text lblTitanLevel;
    public Image icoClass;
    public Text lblPower;
    public Text lblDamage;
    public Text lblArmor;
    public Text lblSpeed;
    public Text lblResE;
    public Text lblResB;

    public Text lblPowerBonus;
    public Text lblDamageBonus;
    public Text lblArmorBonus;
    public Text lblSpeedBonus;
    public Text lblResEBonus;
    public Text lblResBBonus;

    public Text lblPilotName;
    public GameObject lblNoPilot;

    public CardPiece bodyPiece;
    public CardPiece legsPiece;
    public CardPiece armRPiece;
    public CardPiece armLPiece;

    public GameObject bodyGlow;
    public GameObject legsGlow;
    public GameObject armRGlow;
    public GameObject armLGlow;

    public CanvasGroupFader bodyGlowWhite;
    public CanvasGroupFader legsGlowWhite;
    public CanvasGroupFader armRGlowWhite;
    public CanvasGroupFader armLGlowWhite;

    public Slider progressBarLevel;
    public Button btnLevelUp;
    public Text lblProgressBar;

    /// <summary>
    /// URI the current model was loaded under; CleanUpTitan passes it to CachingLoader.Destroy and
    /// then resets it to empty.
    /// </summary>
    private string instantiadedUri = string.Empty;

    public GameObject rootPieces;
    public GameObject rootPilot;
    public GameObject rootStats;
    public GameObject rootRight;

    public UINewAcademyPilot uiPilot;

    private HangarController controller;
    public Button PilotDetailsBtn;
    public Text lblPilotLevel;

    public GameObject rootTitan;
    public Text LevelRankUpButtonTxt;

    #endregion

    #region PRIVATE_VARIABLES

    /// <summary>
    /// Catalogue entry set by Init; RefreshData reads its id, class, modification, category and
    /// attack type.
    /// </summary>
    private TitanCollectionData titanData;
    /// <summary>
    /// Display copy built by RefreshData, which fills in all four parts before computing stats.
    /// </summary>
    private Titan titan;
    /// <summary>
    /// The player's owned titan with this id, or null when the player does not own it; level, xp
    /// and pilot reads use it when it is set.
    /// </summary>
    private Titan realTitan;

    /// <summary>
    /// Last pilot id given to SetPilotBonus; in the empty branch it holds that same null or empty
    /// value.
    /// </summary>
    private string currentPilot;

    /// <summary>
    /// Model returned by Utils.InstantiateTitan; a non-null value means a loaded model still has to
    /// be released.
    /// </summary>
    private GameObject instantiated;

    #endregion

    #region UNITY_CALLBACKS

    /// <summary>
    /// Clears the inspector and data references; CleanUpTitan releases the loaded model through the
    /// loader, and icoClass goes through CleanUpUtils.CleanUp instead of a plain null assignment.
    /// </summary>
    private void OnDestroy() {
        lblTitanName = null;
        lblTitanLevel = null;
        lblPower = null;
        lblDamage = null;
        lblArmor = null;
        lblSpeed = null;
        lblResE = null;
        lblResB = null;
        lblPilotName = null;
        lblNoPilot = null;
        lblPilotLevel = null;
        bodyPiece = null;
        legsPiece = null;
        armRPiece = null;
        armLPiece = null;
        progressBarLevel = null;
        lblProgressBar = null;
        btnLevelUp = null;
        rootPieces = null;
        rootPilot = null;
        rootStats = null;
        rootRight = null;
        uiPilot = null;
        titan = null;
        realTitan = null;

        LevelRankUpButtonTxt = null;

        CleanUpTitan();
        rootTitan = null;

        CleanUpUtils.CleanUp(ref icoClass);

        bodyGlow = null;
        legsGlow = null;
        armRGlow = null;
        armLGlow = null;
    }

    #endregion

    #region PUBLIC_METHODS

    /// <summary>
    /// True only when all four parts exist and every pair shares one partModification. The nested
    /// loop compares each part with each part, itself included, and returns false on the first
    /// mismatch. Example: body, both arms on modification A and legs on B gives false when body is
    /// compared with legs.
    /// </summary>
    public bool CheckIfAllTitanPartsMakeSet() {
        if(titan.body == null) {
            return false;
        }
        if(titan.arm_left == null) {
            return false;
        }
        if(titan.arm_right == null) {
            return false;
        }
        if(titan.legs == null) {
            return false;
        }

        var list = new List<PlayerTitanPart>();

        list.Add(titan.body);
        list.Add(titan.arm_left);
        list.Add(titan.arm_right);
        list.Add(titan.legs);

        foreach(var part in list) {
            foreach(var part2 in list) {
                if(part.titanPart.partModification == part2.titanPart.partModification) {
                    continue;
                }
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// RefreshData needs titanData, so it is stored before the refresh runs.
    /// </summary>
    public void Init(HangarController aController, TitanCollectionData aTitanData) {
        titanData = aTitanData;
        controller = aController;

        RefreshData();
        SetLevelUpButtonState();
    }

    /// <summary>
    /// Only the colours change: a fixed green when fusion is unlocked, otherwise the button's
    /// disabled colour. The button stays clickable, and GoToFuser shows the locked alert instead.
    /// </summary>
    public void SetLevelUpButtonState() {
        var btnColors = btnLevelUp.colors;
        btnColors.normalColor = PlayerManager.Instance.player.canFuse ? new Color(152 / 255f, 190 / 255f, 42 / 255f, 255 / 255f) : btnColors.disabledColor;
        btnColors.highlightedColor = PlayerManager.Instance.player.canFuse ? new Color(152 / 255f, 190 / 255f, 42 / 255f, 255 / 255f) : btnColors.disabledColor;
        btnLevelUp.colors = btnColors;
    }

    private void CleanUpTitan() {
        // Destroy is called only when a model exists and the loader singleton is still present;
        // the URI is cleared in every case.
        if(instantiated != null && GenericSingleton<CachingLoader>.Instance != null) {
            GenericSingleton<CachingLoader>.Instance.Destroy(instantiadedUri);
            instantiated = null;
        }
        instantiadedUri = string.Empty;
    }

    /// <summary>
    /// Releases any previous model first so only one is loaded. Scale is 140 by default, 160 for
    /// RANGED and 180 for TANK, and it is applied to rootTitan, not to the model itself.
    /// </summary>
    public void InstantiateTitan() {
        CleanUpTitan();
        Utils.InstantiateTitan(rootTitan, titanData, out instantiated, out instantiadedUri);
        instantiated.transform.localPosition = Vector3.zero;
        var scl = 140f;
        if(titanData.titanClass == TitanClass.RANGED) {
            scl = 160f;
        } else if(titanData.titanClass == TitanClass.TANK) {
            scl = 180f;
        }
        rootTitan.transform.localScale = Vector3.one * scl;
    }

    /// <summary>
    /// Set by SetLevelData when the level equals the max level; GoToFuser uses it to pick rank-up
    /// over fusion.
    /// </summary>
    bool _canRankUp = false;

    /// <summary>
    /// Level, max level and xp come from realTitan when the titan is owned, otherwise from the
    /// display titan.
    /// </summary>
    void SetLevelData() {
        var lvl = realTitan != null ? realTitan.level : titan.level;
        var lvlMax = realTitan != null ? realTitan.maxLevel : titan.maxLevel;
        var xp = realTitan != null ? realTitan.xp : titan.xp;

        _canRankUp = (lvl == lvlMax);

        var fuseConstSettings = GameDataManager.Instance.objFuse["const"].AsObject;
        float xpMin = fuseConstSettings["xp_min"].AsFloat;
        float xpMax = fuseConstSettings["xp_max"].AsFloat;
        float xpLast = fuseConstSettings["xp_last"].AsFloat;
        int lvlMaxReference = fuseConstSettings["level_max"].AsInt;

        // progress bar
        int prevLevel = Mathf.FloorToInt(Utils.GetValue((int)lvl, lvlMaxReference, xpMin, xpMax, xpLast));
        int nextLevel = Mathf.FloorToInt(Utils.GetValue((int)(lvl + 1), lvlMaxReference, xpMin, xpMax, xpLast));

        progressBarLevel.minValue = prevLevel;
        progressBarLevel.maxValue = nextLevel;
        progressBarLevel.value = (float)xp;

        var local = LocalizationManager.Instance;

        string newLvl = local.GetText("tid_assembler_level") + " " + lvl + "/" + lvlMax;
        lblTitanLevel.text = newLvl;
        lblProgressBar.text = newLvl;
        LevelRankUpButtonTxt.text = _canRankUp ? local.GetText("tid_fusion_rank") : local.GetText("tid_assembler_level_up");
        // Shown only for an owned, collected titan. It compares against the config's global
        // level_max, not the titan's own lvlMax, so at a lower rank cap the button stays visible
        // and is labelled as rank.
        btnLevelUp.gameObject.SetActive(lvl != GameDataManager.Instance.objFuse["const"].AsObject["level_max"].AsInt && realTitan !=null && realTitan.collected);
    }

    #endregion

    #region PRIVATE_METHODS

    /// <summary>
    /// Positive values get a "+" and colorPos, zero is white and negative is red. Here "n0" adds
    /// the minus sign and group separators with no decimals, so 1500 becomes "+1,500" in a culture
    /// that uses commas.
    /// </summary>
    public void SetStat(Text lbl, int num, Color colorPos) {
        if(num > 0) {
            lbl.text = "+" + num.ToString("n0");
            lbl.color = colorPos;
            return;
        } else if(num == 0) {
            lbl.color = Color.white;
        }
        else {
            lbl.color = Color.red;
        }
        lbl.text = num.ToString("n0");
    }

    public void SetPilotBonus(string pilot) {
        currentPilot = pilot;

        if(!string.IsNullOrEmpty(pilot)) {
            // A pilot the player does not own is still previewed, with zero medals and a fresh
            // PlayerPilot built from game data.
            bool unlocked = PlayerManager.Instance.player.pilots.ContainsKey(pilot);
            int medals = unlocked ? PlayerManager.Instance.player.pilots[pilot].medals : 0;

            uiPilot.Init(pilot, unlocked, medals);

            PlayerPilot playerPilot
                = unlocked ? PlayerManager.Instance.player.pilots[pilot] : new PlayerPilot(GameDataManager.Instance.pilots[pilot]);

            // Bonuses are measured on the owned titan when there is one, otherwise on the display
            // titan.
            Titan aTitan = realTitan != null ? realTitan : titan;

            var pilotPower = aTitan.GetPower();

            var colorPos = Color.green;
            // The power bonus is GetPower() minus the stored power; the other stats come straight
            // from the pilot's getters.
            SetStat(lblPowerBonus, (int)(pilotPower - aTitan.power), colorPos);

            SetStat(lblDamageBonus, playerPilot.GetDamageStat(aTitan), colorPos);
            SetStat(lblArmorBonus, playerPilot.GetArmorStat(aTitan), colorPos);
            SetStat(lblSpeedBonus, playerPilot.GetSpeedStat(aTitan), colorPos);
            // Both resistance labels show the same GetResistance value.
            SetStat(lblResBBonus, playerPilot.GetResistance(aTitan), colorPos);
            SetStat(lblResEBonus, playerPilot.GetResistance(aTitan), colorPos);

            lblPilotName.text = LocalizationManager.Instance.GetText("tid_pilot_" + pilot + "_name");
            lblNoPilot.SetActive(false);
            lblPilotName.gameObject.SetActive(true);

            if(lblPilotLevel != null) {
                lblPilotLevel.gameObject.SetActive(true);
                lblPilotLevel.text = (unlocked ? (LocalizationManager.Instance.GetText("tid_assembler_level") + " " + PlayerManager.Instance.player.pilots[pilot].level) : LocalizationManager.Instance.GetText("tid_assembler_pilot_locked"));
            }


        } else {
            // With no pilot, every bonus label reads "0" and the no-pilot marker replaces the
            // name.
            uiPilot.Init(currentPilot, false, 0);
            lblPowerBonus.text = "0";
            lblDamageBonus.text = "0";
            lblArmorBonus.text = "0";
            lblSpeedBonus.text = "0";
            lblResBBonus.text = "0";
            lblResEBonus.text = "0";

            lblNoPilot.SetActive(true);
            lblPilotName.gameObject.SetActive(false);
            if(lblPilotLevel != null) {
                lblPilotLevel.gameObject.SetActive(false);
            }
        }

        // pilot details visibility
        PilotDetailsBtn.gameObject.SetActive(realTitan != null && realTitan.collected);
    }

    /// <summary>
    /// The model is released before the hangar refreshes its titan list.
    /// </summary>
    public void HomePressed() {
        CleanUpTitan();

        controller.RefreshTitans();
    }

    public void BackToHangar() {
        HomePressed();
    }

    /// <summary>
    /// When fusion is locked, only the alert is shown. Otherwise the sound plays and the owned
    /// titan goes to rank-up or fusion, depending on _canRankUp.
    /// </summary>
    public void GoToFuser() {
        if(!PlayerManager.Instance.player.canFuse) {
            PopupManager.Instance.ShowAlertPopup(LocalizationManager.Instance.GetText("tid_alert_fuser_locked_title"), LocalizationManager.Instance.GetText("tid_alert_fuser_locked_desc"), null);
            return;
        }

        SoundManager.instance.playSound(Sounds.SID_BUTTON_LEVEL_UP_NOW);

        if(_canRankUp) {
            controller.GoToRankUp(realTitan);
        } else {
            controller.GoToFusion(realTitan);
        }
    }

    #endregion
    
    #region LISTENERS

    public void RefreshTitan(string id) {

    }

    /// <summary>
    /// Hands the selected pilot's id to SetPilotBonus.
    /// </summary>
    public void SelectPilot(UINewAcademyPilot pilot) {
        SetPilotBonus(pilot.pilot);
    }

    /// <summary>
    /// Rebuilds everything for titanData. The title, stars and rank come first, then parts, stats
    /// and glows, then pilot bonuses and level data, and the model is loaded last.
    /// </summary>
    public void RefreshData() {
        lblTitanName.text = titanData.name;
        TitanStarsTxt.text = titanData.Stars.ToString();

        // Starts as a blank titan of the catalogue class; an owned titan replaces it below.
        titan = new Titan(titanData.titanClass);

        realTitan = null;
        var r = titan.rank;
        // For an owned titan, a fresh Titan of the owned class gets its xp and four part
        // references, and the rank comes from the owned titan.
        if(PlayerManager.Instance.player.titans.ContainsKey(titanData.id.ToString())) {
            realTitan = PlayerManager.Instance.player.titans[titanData.id.ToString()];
            titan = new Titan(realTitan.titanClass);
            titan.xp = realTitan.xp;
            titan.body = realTitan.body;
            titan.arm_left = realTitan.arm_left;
            titan.arm_right = realTitan.arm_right;
            titan.legs = realTitan.legs;
            r = realTitan.rank;
        }

        RankTxt.text = string.Format(LocalizationManager.Instance.GetText("tid_info_rank"), r.ToString());

        // The original part references are kept before the placeholders are filled in, so card
        // visibility reflects the parts actually held while the stats use all four.
        var body = titan.body;
        var left = titan.arm_left;
        var right = titan.arm_right;
        var legs = titan.legs;

        // Missing parts get minimum-stat pieces so CalculateStats always sees a full set; both
        // arms use the ARM type.
        if(titan.body == null) {
            titan.body = PlayerTitanPart.CreateTitanPieceMinStats(TitanPartType.BODY, titanData.titanClass, titanData.modification, titanData.category, titanData.attackType.ToString().ToLower());
        }
        if(titan.arm_left == null) {
            titan.arm_left = PlayerTitanPart.CreateTitanPieceMinStats(TitanPartType.ARM, titanData.titanClass, titanData.modification, titanData.category, titanData.attackType.ToString().ToLower());
        }
        if(titan.arm_right == null) {
            titan.arm_right = PlayerTitanPart.CreateTitanPieceMinStats(TitanPartType.ARM, titanData.titanClass, titanData.modification, titanData.category, titanData.attackType.ToString().ToLower());
        }
        if(titan.legs == null) {
            titan.legs = PlayerTitanPart.CreateTitanPieceMinStats(TitanPartType.LEGS, titanData.titanClass, titanData.modification, titanData.category, titanData.attackType.ToString().ToLower());
        }

        titan.uid = titanData.id.ToString();

        titan.CalculateStats();

        icoClass.sprite = SharedImagesManagerEx.Instance.GetNewClassIcon(titan.titanClass);
        UIHelper.SetNativeSizeEx(icoClass, EUIHelperImageSize.NativeSize, 0, 0);

        bodyPiece.Init(titan.body, null, false, 0.3f, 0);
        legsPiece.Init(titan.legs, null, false, 0.3f, 0);
        armLPiece.Init(titan.arm_left, null, false, 0.3f, 0);
        armRPiece.Init(titan.arm_right, null, false, 0.3f, 0);

        // Cards of missing parts are hidden even though their placeholders were passed to Init.
        bodyPiece.gameObject.SetActive(body != null);
        legsPiece.gameObject.SetActive(legs != null);
        armLPiece.gameObject.SetActive(left != null);
        armRPiece.gameObject.SetActive(right != null);

        // A part listed in modifiedTitanParts gets its glow and a white fade. Its uid is then
        // removed from that set, so the highlight appears only on the first refresh after the
        // change; the other three parts follow the same pattern.
        if(realTitan != null && realTitan.body != null && PlayerManager.Instance.player.modifiedTitanParts.Contains(realTitan.body.uid)) {
            bodyGlow.SetActive(true);
            bodyGlowWhite.gameObject.SetActive(true);
            StartCoroutine(bodyGlowWhite.StartFade(0, 1, 1, 1));
            PlayerManager.Instance.player.modifiedTitanParts.Remove(realTitan.body.uid);
        } else {
            bodyGlow.gameObject.SetActive(false);
            bodyGlowWhite.gameObject.SetActive(false);
        }
        if(realTitan != null && realTitan.legs != null && PlayerManager.Instance.player.modifiedTitanParts.Contains(realTitan.legs.uid)) {
            legsGlow.gameObject.SetActive(true);
            legsGlowWhite.gameObject.SetActive(true);
            StartCoroutine(legsGlowWhite.StartFade(0, 1, 1, 1));
            PlayerManager.Instance.player.modifiedTitanParts.Remove(realTitan.legs.uid);
        } else {
            legsGlow.gameObject.SetActive(false);
            legsGlowWhite.gameObject.SetActive(false);
        }
        if(realTitan != null && realTitan.arm_left != null && PlayerManager.Instance.player.modifiedTitanParts.Contains(realTitan.arm_left.uid)) {
            armLGlow.gameObject.SetActive(true);
            armLGlowWhite.gameObject.SetActive(true);
            StartCoroutine(armLGlowWhite.StartFade(0, 1, 1, 1));
            PlayerManager.Instance.player.modifiedTitanParts.Remove(realTitan.arm_left.uid);
        } else {
            armLGlow.gameObject.SetActive(false);
            armLGlowWhite.gameObject.SetActive(false);
        }
        if(realTitan != null && realTitan.arm_right != null && PlayerManager.Instance.player.modifiedTitanParts.Contains(realTitan.arm_right.uid)) {
            armRGlow.gameObject.SetActive(true);
            armRGlowWhite.gameObject.SetActive(true);
            StartCoroutine(armRGlowWhite.StartFade(0, 1, 1, 1));
            PlayerManager.Instance.player.modifiedTitanParts.Remove(realTitan.arm_right.uid);
        } else {
            armRGlow.gameObject.SetActive(false);
            armRGlowWhite.gameObject.SetActive(false);
        }

        // The displayed damage is melee plus ranged damage.
        lblDamage.text = (titan.stats.meleeDamage + titan.stats.rangeDamage).ToString("n0");
        lblArmor.text = titan.stats.armor.ToString("n0");
        lblSpeed.text = titan.stats.movementSpeed.ToString("n0");
        lblResB.text = titan.stats.balisticResistance.ToString("n0");
        lblResE.text = titan.stats.energyResistance.ToString("n0");
        lblPower.text = titan.power.ToString("n0");

        // A pilot is shown only for an owned, collected titan that has a pilot assigned; otherwise
        // null selects the empty branch.
        SetPilotBonus(realTitan != null && realTitan.collected && realTitan.pilot != null ? realTitan.pilot.name : null);
        SetLevelData();

        InstantiateTitan();
    }

    /// <summary>
    /// Backs out two screens and opens the Academy on this titan's pilot. The global flag is
    /// cleared right after OpenBuilding, so it only has an effect if that call reads it before
    /// returning.
    /// </summary>
    public void OnPilotDetailsTouch() {
        MegaManager.Instance.topBar.BackPressed();
        MegaManager.Instance.topBar.BackPressed();
        GlobalVariables.Map.OPEN_ACADEMY_WITH_PILOT = titan.titanData.pilotName;
        MainMenuController.Instance.OpenBuilding(BuildingType.ACADEMY, false);
        GlobalVariables.Map.OPEN_ACADEMY_WITH_PILOT = string.Empty;
    }

    #endregion
}
