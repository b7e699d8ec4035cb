/*
 * Two strategy classes that point the hangar screen and its titan visualizers at
 * HangarController.enemyPlayer instead of the local player. The controller logic switches the main
 * camera to orthographic size 5 in FirstInit and restores the saved camera state in
 * HomePressedShiftOuter. It accepts only complete, active titans and supplies the list ordering.
 * The visualizer logic hides the repair, speed-up and assembly controls and hides visualizers
 * whose titan is incomplete. It shows the destroyed label only when endRepairTs is -1, or when
 * endRepairTs is 0 and armor is 0.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ShowOffControllerLogic : IChangableHangarControllerLogic
{
    /// <summary>
    /// Together with _size, this holds the camera state captured in FirstInit so that
    /// HomePressedShiftOuter can restore it.
    /// </summary>
    private bool _wasPrespective;
    private float _size;

    public void FirstInit(HangarController hc) {
        _wasPrespective = !Camera.main.orthographic;
        _size = Camera.main.orthographicSize;
        Camera.main.orthographic = true;
        Camera.main.orthographicSize = 5f;
    }

    public void MidInit(HangarController hc) {}

    public void EndInit(HangarController hc) {}

    public HangarBuilding GetHangar(HangarController hc) {
        return (HangarBuilding)HangarController.enemyPlayer.GetBuildingByBuildingType(BuildingType.HANGAR);
    }

    /// <summary>
    /// Valid only when enemyPlayer owns a titan under this id's string key, that titan has all its
    /// pieces and its data is active. collectionData and titansFilter are not used.
    /// </summary>
    public bool IsTitanValid(HangarController hc, int id, TitanCollectionData collectionData = null, IHangarTitansFilter titansFilter = null) {
        Titan titan;
        return HangarController.enemyPlayer.titans.TryGetValue(id.ToString(), out titan) &&
               titan.HasAllPieces() && titan.titanData.active;
    }

    public void OnTitanValid(HangarController hc, int id, GameObject titanGo) {
    }

    public void UpgradeFinishedOuter(HangarController hc) {
        // Runs Init again only on a controller that is already initialised.
        if (hc.initialized) hc.Init();
    }

    public void ChangeStatusTutorial(HangarController hc, TitanCollectionData t, ITitanVisualizable hangarTitanVisualizer, ref ITitanVisualizable htTutorial) {}

    public void ChangeStatusTutorialEnd(HangarController hc, ITitanVisualizable htTutorial, List<ITitanVisualizable> titanPanels) {
        // Clears enemyPlayer's modified set, which drops that key from
        // CompareTitansCollectionHangar, and links the snap scroller back to this controller.
        // hc.snap must be a ScrollRectSnap, or the cast throws InvalidCastException.
        HangarController.enemyPlayer.modifiedCollections.Clear();
        ((ScrollRectSnap)hc.snap).allianceHangarController = hc;
    }

    public void ChangeStatusEnd(HangarController hc) {}

    public void ChangeSubStatusOuter(HangarController hc, HangarController.HangarSubStatus subStatus) {}

    /// <summary>
    /// Hides the controller, closes it through the popup manager and returns false.
    /// </summary>
    public bool HomePressedOuter(HangarController hc, HangarController.HangarSubStatus subStatus) {
        hc.gameObject.SetActive(false);
        PopupManager.Instance.ClosePopup(hc.GetComponent<RectTransform>(), true, false, true);
        return false;
    }

    public void HomePressedShiftOuter(HangarController hc) {
        // Setting orthographic to !_wasPrespective brings back the projection mode recorded in
        // FirstInit.
        Camera.main.orthographic = !_wasPrespective;
        Camera.main.orthographicSize = _size;
        Object.Destroy(hc.gameObject);
    }

    public void RefreshTitansOuter(HangarController hc) {}

    public void TitanPanelPressedOuter(HangarController hc, GameObject go) {}

    /// <summary>
    /// Sort comparison in which a negative result puts a first. The keys, in order, are: battle
    /// tutorial titan, context tutorial titan, modified collection, owned titan, complete titan,
    /// and uncollected before collected. For uncollected pairs, category and then class ascending
    /// follow. The last key puts higher power first.
    /// </summary>
    public int CompareTitansCollectionHangar(TitanCollectionData a, TitanCollectionData b) {
        int tutorialId_Battle = TutorialManager.instance.activeBattleTutorial;
        // The battle tutorial titan id is read from tutorialConsts under a key built from the
        // active battle tutorial id. An id of 0 skips this check.
        if (tutorialId_Battle != 0 &&
            GameDataManager.Instance.tutorialConsts.ContainsKey("id_titan_battletutorial_" + tutorialId_Battle)) {
            int idTutTitan = GameDataManager.Instance.tutorialConsts["id_titan_battletutorial_" + tutorialId_Battle].AsInt;
            if (idTutTitan == a.id) return -1;
            if (idTutTitan == b.id) return 1;
        }

        // ContextTutorials.COUNT means no context tutorial. Otherwise the key uses the enum name
        // in lower case.
        if (TutorialManager.instance.activeContextTutorial != ContextTutorials.COUNT) {
            string contextName = TutorialManager.instance.activeContextTutorial.ToString().ToLower();
            if (GameDataManager.Instance.tutorialConsts.ContainsKey("id_titan_contexttutorial_" + contextName)) {
                int idTutTitan = GameDataManager.Instance.tutorialConsts["id_titan_contexttutorial_" + contextName].AsInt;
                if (idTutTitan == a.id) return -1;
                if (idTutTitan == b.id) return 1;
            }
        }

        bool modifiedA = HangarController.enemyPlayer.modifiedCollections.Contains(a.id);
        bool modifiedB = HangarController.enemyPlayer.modifiedCollections.Contains(b.id);
        // Modified collections come first: true.CompareTo(false) is 1, and negating it gives -1.
        if (modifiedA != modifiedB) return -modifiedA.CompareTo(modifiedB);

        Titan ta = null, tb = null;
        HangarController.enemyPlayer.titans.TryGetValue(a.id.ToString(), out ta);
        HangarController.enemyPlayer.titans.TryGetValue(b.id.ToString(), out tb);

        // Owned titans come before unowned ones. After these two checks, either both titans are
        // owned or neither is.
        if (ta != null && tb == null) return -1;
        if (ta == null && tb != null) return 1;

        bool hasPieceA = false;
        bool hasPieceB = false;
        bool collectedA = false;
        bool collectedB = false;
        uint powerA = 0;
        uint powerB = 0;
        // tb is read only when both titans are owned. Two unowned titans keep every flag false and
        // power 0, so their order falls to category and class.
        if (ta != null) {
            hasPieceA = ta.HasAllPieces();
            hasPieceB = tb.HasAllPieces();
            collectedA = ta.collected;
            collectedB = tb.collected;
            powerA = ta.power;
            powerB = tb.power;
        }

        if (hasPieceA != hasPieceB) return -hasPieceA.CompareTo(hasPieceB);
        // Not negated, so uncollected (false) sorts before collected.
        if (collectedA != collectedB) return collectedA.CompareTo(collectedB);
        if (!collectedA) {
            TitanCategory cA = a.category;
            TitanCategory cB = b.category;
            if (cA != cB) return cA.CompareTo(cB);
            TitanClass clA = a.titanClass;
            TitanClass clB = b.titanClass;
            if (clA != clB) return clA.CompareTo(clB);
        }
        // Higher power comes first: powers 500 and 300 give -(1), so the 500 titan leads.
        return -powerA.CompareTo(powerB);
    }
}

/// <summary>
/// Visualizer hooks that read titans and the hangar from enemyPlayer.
/// </summary>
public class ShowOffHangarVisualizerLogic : IChangableHangarVisualizerLogic
{
    /// <summary>
    /// Hides the life, repair, destroyed, speed-up and assembly controls when the visualizer wakes.
    /// </summary>
    public void AwakeLogic(HangarTitanVisualizer hangarVisualizer) {
        hangarVisualizer.lifeProgressBar.gameObject.SetActive(false);
        hangarVisualizer.repairButton.gameObject.SetActive(false);
        hangarVisualizer.repairProgressBar.gameObject.SetActive(false);
        hangarVisualizer.lblDestroyed.SetActive(false);
        hangarVisualizer.speedButton.gameObject.SetActive(false);
        hangarVisualizer.assembleSpeedUp.gameObject.SetActive(false);
        hangarVisualizer.assembleProgressBar.gameObject.SetActive(false);
        hangarVisualizer.claimAssembled.gameObject.SetActive(false);
        hangarVisualizer.assembleButton.gameObject.SetActive(false);
    }

    public void UpdateLogic(HangarTitanVisualizer hangarVisualizer) {}

    public void PreInitLogic(HangarTitanVisualizer hangarVisualizer) {
        // Fills collectionData from GameDataManager's titanTypes by collectionId before the
        // visualizer initialises.
        hangarVisualizer.collectionData = GameDataManager.Instance.titanTypes[hangarVisualizer.collectionId];
    }

    /// <summary>
    /// Returns enemyPlayer's titan for this collection's id, or null when it is not owned.
    /// </summary>
    public Titan GetTitanRT(HangarTitanVisualizer hangarVisualizer) {
        TitanCollectionData t = hangarVisualizer.collectionData;
        return HangarController.enemyPlayer.titans.ContainsKey(t.id.ToString()) ? HangarController.enemyPlayer.titans[t.id.ToString()] : null;
    }

    public HangarBuilding GetAssembler(HangarTitanVisualizer hangarVisualizer) {
        return (HangarBuilding)HangarController.enemyPlayer.GetBuildingByBuildingType(BuildingType.HANGAR);
    }

    public void InitSetMaterialsLogic(HangarTitanVisualizer hangarVisualizer, Titan rt) {
        // The visualizer stays active only for an owned titan that has all its pieces.
        hangarVisualizer.gameObject.SetActive(rt != null && rt.HasAllPieces());
    }

    public void InitEndLogic(HangarTitanVisualizer hangarVisualizer, bool delayShow) {}

    /// <summary>
    /// Chooses the destroyed label and the repair cost from the titan's state. The branches are
    /// tested in order and the first match wins.
    /// </summary>
    public void RefreshDataPanelsLogic(HangarTitanVisualizer hangarVisualizer) {
        Titan title = hangarVisualizer.titan;
        GameObject lblDestroyed = hangarVisualizer.lblDestroyed;
        if (title == null || !title.HasAllPieces()) {
            lblDestroyed.SetActive(false);
        } else {
            // While collect is above -1 and the titan is uncollected, the label is left as it is.
            if (!title.collected && title.collect > -1) {

            } else if (!title.collected && title.HasAllPieces() && title.collect == -1) {
                // Uncollected with collect == -1: the label is off and the titan's cost is
                // recalculated.
                lblDestroyed.SetActive(false);
                title.CalculateCost();
            } else if (title.endRepairTs == -1 || (title.endRepairTs == 0 && title.armor == 0)) {
                // endRepairTs -1, or 0 with armor 0: the destroyed label shows and the repair cost
                // is set.
                lblDestroyed.SetActive(true);
                hangarVisualizer.SetRepairCost();
            } else if (title.endRepairTs == 0 && title.armor == title.stats.armor) {
                // No repair end time and full armor: the label is off.
                lblDestroyed.SetActive(false);
            } else if (title.endRepairTs == 0 && title.armor < title.stats.armor) {
                // No repair end time and armor below its stat value: the repair cost is set and
                // the label is off.
                hangarVisualizer.SetRepairCost();
                lblDestroyed.SetActive(false);
            } else if (title.endRepairTs > 0) {
                // A positive repair end timestamp also turns the label off.
                lblDestroyed.SetActive(false);
            }
        }
    }

    public void UpdateProgressOuter(HangarTitanVisualizer hangarVisualizer, string pilot) {}

    public void SetLifeOuter(HangarTitanVisualizer hangarVisualizer) {}

    public void SetRepairCostButtonValues(HangarTitanVisualizer hangarVisualizer, int[] cost) {}

    public void PilotPressedOuter(HangarTitanVisualizer hangarVisualizer, IHangarController controller) {}
}
