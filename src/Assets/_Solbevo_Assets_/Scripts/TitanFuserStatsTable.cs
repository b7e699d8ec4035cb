/*
 * Builds a before/after comparison of a titan's stats for the fusion screen. Each Init stores the
 * current titan and a preview titan: either the selected parts fused into it, or a rank-up preview
 * when the titan is at its level cap. CommonInit then prepares every stat line, and SetStats fills
 * labels, panels, bars and lines from both titans. Which notices and controls show depends on the
 * controller's subStatus, so the controller must be set before SetStats runs. When the rank-up
 * button would show and the player can already pay the next rank's cost, SetStats itself switches
 * to rank-up and starts its context tutorial.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
public class TitanFuserStatsTable : MonoBehaviour {

    public Text StarsTxt;
    public TitanFuserStatsLine[] lines;

    public Titan newTitan;
    public Titan titan;

    public Image classIcon;

    public Slider progressBarOld;
    public Slider progressBarNew;
    public Slider progressBarRank;

    public GameObject rankPanel;
    public GameObject levelPanel;

    public Text maxLevelReached;
    public Text maxRankReached;
    public Text lblLevelUp;
    public Button btnGoToRank;

    public GameObject rootStats;

    public Text lblTitanName;
    public Text lblTitanLevel;

    public TitanFuserStatsLine lineRank;
    public TitanFuserStatsLine lineLevel;

    /// <summary>
    /// Set by both Init overloads; SetStats reads its subStatus and GoToRankUpPressed forwards to
    /// it, so both rely on an Init having run first.
    /// </summary>
    private FusionController controller;

    void OnDestroy(){
        controller = null;

        maxLevelReached = null;
        lblLevelUp = null;
        progressBarOld = null;
        progressBarNew = null;
        progressBarRank = null;
        rankPanel = null;
        levelPanel = null;
        newTitan = null;
        titan = null;
        rootStats = null;
        lblTitanName = null;
        lblTitanLevel = null;
        StarsTxt = null;

        CleanUpUtils.CleanUp(ref lines);
        CleanUpUtils.CleanUp(ref classIcon);
    }

    /// <summary>
    /// Null entries in materials are skipped, and the parts of the rest are passed to titan.Fuse;
    /// the result becomes newTitan and is compared against titan.
    /// </summary>
    public void Init(Titan aTitan, PieceButtonController[] materials, FusionController aController) {
        titan = aTitan;
        controller = aController;

        List<PlayerTitanPart> mats = new List<PlayerTitanPart>();
        foreach (var mat in materials) {
            if (mat != null)
                mats.Add(mat.ptp);
        }
        newTitan = titan.Fuse(mats);
        CommonInit();
    }

    /// <summary>
    /// Lines are initialized before SetStats so that SetValue is only called on prepared lines;
    /// both Init overloads end here.
    /// </summary>
    public void CommonInit() {
        foreach (var line in lines) {
            line.Init();
        }
        SetStats();
    }

    /// <summary>
    /// At the level cap, newTitan is the result of titan.RankUp(false); otherwise it is the same
    /// object as titan, so every line compares a value with itself.
    /// </summary>
    public void Init(Titan aTitan, FusionController aController) {
        titan = aTitan;
        controller = aController;
        if (titan.level == titan.maxLevel) {
            newTitan = titan.RankUp(false);
        } else {
            newTitan = titan;
        }
        CommonInit();

    }

    public void GoToRankUpPressed() {
        SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
        controller.GoToRankUp();
    }

    public void SetStats() {
        lblTitanName.text = titan.titanData.name;
        classIcon.sprite = SharedImagesManagerEx.Instance.GetClassIcon(titan.titanClass);
        classIcon.SetNativeSize();
        StarsTxt.text = titan.titanData.Stars.ToString();
        lblTitanLevel.text = string.Format("{0} {1}/{2}", LocalizationManager.Instance.GetText("tid_academy_level"), titan.level, titan.maxLevel);
        int minXP, maxXP;
        float minBarXp, maxBarXp;
        // Only the bar bounds minBarXp and maxBarXp filled here are used below.
        Utils.GetRankXP(titan.rank, out minXP, out maxXP, out minBarXp, out maxBarXp);

        bool maxLevel = titan.maxLevel == titan.level;
        lblTitanLevel.color = maxLevel ? new Color(1.0f, 0.6f, 0.0f) : Color.white;

        // A rank below rank_max from the fuse constants means another rank exists.
        bool rankUpAvailable = titan != null && titan.rank < GameDataManager.Instance.objFuse["const"].AsObject["rank_max"].AsInt;
        // The max-level notice shows only in PIECES, when another rank exists and the titan is at
        // its cap or has a cap of zero.
        maxLevelReached.gameObject.SetActive(rankUpAvailable && controller.subStatus == FusionController.FusionSubStatus.PIECES && (maxLevel || titan.maxLevel == 0));
        maxRankReached.gameObject.SetActive(!rankUpAvailable && titan.maxLevel == 0);
        // maxLevelReached already requires rankUpAvailable, so the button shows exactly when that
        // notice shows.
        btnGoToRank.gameObject.SetActive(maxLevelReached.gameObject.activeSelf && rankUpAvailable);
        // The stat block hides behind either notice, except in ARTIFACTS, where it always shows.
        rootStats.gameObject.SetActive((!maxRankReached.gameObject.activeSelf && !maxLevelReached.gameObject.activeSelf) || controller.subStatus == FusionController.FusionSubStatus.ARTIFACTS);

        // The lowercased category and modification joined by an underscore key into the next
        // rank's requirement table.
        string rankupKey = titan.titanData.category.ToString().ToLower() + "_" + titan.titanData.modification.ToString().ToLower();

        // Automatic rank-up check, skipped while the RANKUP tutorial is running or once the
        // player's contextTutorials contains its lowercased name.
        if (maxLevelReached.gameObject.activeSelf && rankUpAvailable && TutorialManager.instance.activeContextTutorial != ContextTutorials.RANKUP) {
            if (!PlayerManager.Instance.player.contextTutorials.Contains(ContextTutorials.RANKUP.ToString().ToLower())) {
                // Starts true and is ANDed with each requirement, so an empty requirement table
                // counts as met; the loops stop at the first unmet entry.
                bool alreadyRankUp = true;
                var player = PlayerManager.Instance.player;
                // In the rank+1 table, "t" is compared with titanium, "u" with uranium, and each
                // "slot_" entry maps artifact keys to counts the player must own.
                var rankRequest = GameDataManager.Instance.objFuse["rank_" + (titan.rank + 1)].AsObject[rankupKey].AsObject;
                foreach (var pair in rankRequest) {
                    if (pair.Key == "t") {
                        alreadyRankUp &= player.GetTitanium() >= pair.Value.AsInt;
                    } else if (pair.Key == "u") {
                        alreadyRankUp &= player.GetUranium() >= pair.Value.AsInt;
                    } else if (pair.Key.StartsWith("slot_")) {
                        foreach (var artifactPair in pair.Value.AsObject) {
                            // An artifact key missing from player.artifacts fails the check before
                            // its count is read.
                            alreadyRankUp &= player.artifacts.ContainsKey(artifactPair.Key) && player.artifacts[artifactPair.Key] >= artifactPair.Value.AsInt;
                            if (!alreadyRankUp)
                                break;
                        }
                    }
                    if (!alreadyRankUp)
                        break;
                }
                if (alreadyRankUp) {
                    controller.GoToRankUp();
                    TutorialManager.instance.StartContextTutorial(ContextTutorials.RANKUP);
                }
            }
        }

        // The level-up hint appears only in ARTIFACTS for a titan below its cap.
        lblLevelUp.gameObject.SetActive(controller.subStatus == FusionController.FusionSubStatus.ARTIFACTS && !maxLevel);

        // At most one of the level and rank lines is visible, chosen by subStatus.
        lineLevel.gameObject.SetActive(controller.subStatus == FusionController.FusionSubStatus.PIECES);
        lineRank.gameObject.SetActive(controller.subStatus == FusionController.FusionSubStatus.ARTIFACTS);

        // InverseLerp clamps to 0..1, so bar values stay within 0.12..0.92. For example, xp
        // halfway between the bounds gives 0.5 * 0.8 + 0.12 = 0.52. Both bars use the current
        // titan's rank bounds.
        progressBarOld.value = Mathf.InverseLerp(minBarXp, maxBarXp, titan.xp) * 0.8f + 0.12f;
        progressBarNew.value = Mathf.InverseLerp(minBarXp, maxBarXp, newTitan.xp) * 0.8f + 0.12f;
        // A line whose titanStat has no case here keeps the state CommonInit gave it.
        foreach (var line in lines) {
            switch (line.titanStat) {
                case TitanStatsType.ARMOR:
                    // The third argument is false only for a titan at its level cap while in
                    // PIECES.
                    line.SetValue(titan.stats.armor, newTitan.stats.armor, !maxLevel || controller.subStatus == FusionController.FusionSubStatus.ARTIFACTS);
                    break;
                case TitanStatsType.BALISTIC_RESISTANCE:
                    line.SetValue(titan.stats.balisticResistance, newTitan.stats.balisticResistance, !maxLevel || controller.subStatus == FusionController.FusionSubStatus.ARTIFACTS, true);
                    break;
                case TitanStatsType.ENERGY_RESISTANCE:
                    line.SetValue(titan.stats.energyResistance, newTitan.stats.energyResistance, !maxLevel || controller.subStatus == FusionController.FusionSubStatus.ARTIFACTS, true);
                    break;
                case TitanStatsType.MELEE_DAMAGE:
                    // The damage line compares melee plus range damage for each titan.
                    line.SetValue(titan.stats.meleeDamage + titan.stats.rangeDamage, newTitan.stats.meleeDamage + newTitan.stats.rangeDamage, !maxLevel || controller.subStatus == FusionController.FusionSubStatus.ARTIFACTS);
                    break;
                case TitanStatsType.LEVEL:
                    line.SetValue(titan.level, newTitan.level, !maxLevel || controller.subStatus == FusionController.FusionSubStatus.ARTIFACTS);
                    break;
                case TitanStatsType.RANK:
                    line.SetValue((uint)titan.rank, (uint)newTitan.rank, !maxLevel || controller.subStatus == FusionController.FusionSubStatus.ARTIFACTS);
                    break;
            }
        }

    }
}
