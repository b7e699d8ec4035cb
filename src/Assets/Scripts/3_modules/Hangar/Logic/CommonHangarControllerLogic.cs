/*
 * Supplies the main hangar's behaviour to a HangarController through the
 * IChangableHangarControllerLogic hooks. Each hook receives the controller and works on its
 * panels, its snap scroller and its assembler and fusion sub-controllers. FirstInit hides fusion,
 * MidInit strips tutorial-listed parts and titans from the player, and EndInit hides the assembler
 * and the loading screen. The tutorial hooks pick one titan visualizer and move it to the front of
 * the panel list, and CompareTitansCollectionHangar orders titan collections for display. A home
 * press closes the assembler or fusion screen first, then the collections view, and only after
 * that leaves for the main menu.
 */
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

public class CommonHangarControllerLogic : IChangableHangarControllerLogic
{
    public void FirstInit(HangarController hc)
    {
        hc.fusionController.gameObject.SetActive(false);
    }

    public void MidInit(HangarController hc)
    {
        // Only while the tutorial runs, this removes each part listed under pieces_to_remove and
        // then each titan listed under titans_to_remove in the tutorial constants.
        if (TutorialManager.instance.active)
        {
            var replaceVariable = GameDataManager.Instance.tutorialConsts["pieces_to_remove"].AsArray;
            for (int i = 0, imax = replaceVariable.Count; i < imax; i++)
            {
                PlayerManager.Instance.player.RemoveTitanPart(replaceVariable[i].Value);
            }

            var replaceVariable1 = GameDataManager.Instance.tutorialConsts["titans_to_remove"].AsArray;
            for (int i = 0, imax = replaceVariable1.Count; i < imax; i++)
            {
                PlayerManager.Instance.player.RemoveTitan(replaceVariable1[i].Value);
            }
        }
    }

    public void EndInit(HangarController hc)
    {
        hc.assemblerController.gameObject.SetActive(false);
        MainMenuController.Instance.HideLoading();
    }

    public bool IsTitanValid(
      HangarController hc, int id,
      TitanCollectionData collectionData = null, IHangarTitansFilter titansFilter = null)
    {
        // A missing collection counts as active, and a missing filter accepts every titan; both
        // conditions must hold.
        return (collectionData == null || collectionData.active)
               && (titansFilter == null || titansFilter.IsValid(collectionData));
    }

    public void OnTitanValid(HangarController hc, int id, GameObject titanGo)
    {
        if (!titanGo.activeSelf)
        {
            titanGo.SetActive(true);
        }

        var titanVisualizable = titanGo.GetComponent<ITitanVisualizable>();
        // For a DummyHangarTitanVisualizer, Reset clears its frame marker and hides any loaded
        // titan, so nothing loads again until PostInit is called.
        titanVisualizable.Reset();
    }

    public HangarBuilding GetHangar(HangarController hc)
    {
        return (HangarBuilding) PlayerManager.Instance.GetBuildingByBuldingType(BuildingType.HANGAR);
    }

    public void UpgradeFinishedOuter(HangarController hc)
    {
    }

    public void ChangeStatusTutorial(
      HangarController hc, TitanCollectionData t,
      ITitanVisualizable hangarTitanVisualizer, ref ITitanVisualizable htTutorial)
    {
        // The visualizer of the tutorial titan is handed back to the caller through the ref
        // parameter and prepared for the mini tutorial.
        if (TutorialManager.instance.active && t.id == GameDataManager.Instance.tutorialConsts["id_titan_tutorial"].AsInt)
        {
            htTutorial = hangarTitanVisualizer;
            htTutorial.PrepareForMiniTutorial();
        }

        // Battle tutorial step 3 marks its own titan id in the same way; if t matches both ids,
        // PrepareForMiniTutorial runs twice on the same visualizer.
        if (TutorialManager.instance.activeBattleTutorial == 3 &&
            t.id == GameDataManager.Instance.tutorialConsts["id_titan_battletutorial_3"].AsInt)
        {
            htTutorial = hangarTitanVisualizer;
            htTutorial.PrepareForMiniTutorial();
        }
    }

    public void ChangeStatusTutorialEnd(
      HangarController hc, ITitanVisualizable htTutorial,
      List<ITitanVisualizable> titanPanels)
    {
        // Remove followed by Insert(0) moves the tutorial panel to the front; if the panel was not
        // in the list, Insert still adds it and the list grows by one.
        if (htTutorial != null)
        {
            titanPanels.Remove(htTutorial);
            titanPanels.Insert(0, htTutorial);
        }

        // These callbacks are bound on every call, whether or not a tutorial titan was found.
        hc.snap.SetOnBeginDragCallback(hc.OnBeginDrag);
        hc.snap.SetOnSnapEndCallback(hc.OnSnapEnd);
    }

    public void ChangeStatusEnd(HangarController hc) {}

    public void ChangeSubStatusOuter(
      HangarController hc,
      HangarController.HangarSubStatus subStatus)
    {
        // The normal panel shows only in NORMAL; COLLECTIONS also loads the collections, and any
        // other sub-status just hides the normal panel.
        hc.normalPanel.gameObject.SetActive(subStatus == HangarController.HangarSubStatus.NORMAL);
        if (subStatus != HangarController.HangarSubStatus.COLLECTIONS)
        {
            return;
        }

        hc.LoadCollections();
    }

    /// <summary>
    /// Returns true only when the hangar is left for the main menu; false means the assembler, the
    /// fusion screen or the collections view handled the press.
    /// </summary>
    public bool HomePressedOuter(HangarController hc, HangarController.HangarSubStatus subStatus)
    {
        NewAssemblerController assemblerController = hc.assemblerController;
        FusionController fusionController = hc.fusionController;
        var doSkip1 = true;

        if (assemblerController.gameObject.activeSelf)
        {
            assemblerController.HomePressed();
            return false;
        }

        if (fusionController.gameObject.activeSelf)
        {
            fusionController.HomePressed();
            return false;
        }

        if (subStatus == HangarController.HangarSubStatus.COLLECTIONS)
        {
            // This assigns the local copy only: the caller's sub-status is unchanged, and only the
            // UI switch in ChangeSubStatusOuter takes effect.
            subStatus = HangarController.HangarSubStatus.NORMAL;
            ChangeSubStatusOuter(hc, subStatus);

            doSkip1 = false;
        }
        else
        {
            MainMenuController.Instance.ReturnToMainMenu(hc.gameObject.GetComponent<RectTransform>());
            hc.initialized = false;
        }

        // The static titanToOpen is cleared in both the collections case and the main-menu case,
        // but not when the assembler or fusion screen handled the press.
        HangarController.titanToOpen = null;

        return doSkip1;
    }

    public void HomePressedShiftOuter(HangarController hc)
    {
    }

    public void RefreshTitansOuter(HangarController hc)
    {
        hc.mainPanel.gameObject.SetActive(true);
        hc.assemblerController.gameObject.SetActive(false);
    }

    public void TitanPanelPressedOuter(HangarController hc, GameObject go)
    {
        SoundManager.instance.playSound(Sounds.SID_BUTTON_TEAM_ADD, false);
        // A first click on a panel scrolls the snap to it and remembers it in hc.clicked; a second
        // click on the same panel snaps at once and opens the assembler for it.
        if (go != hc.clicked)
        {
            hc.snap.MoveTo(go);
            hc.clicked = go;
        }
        else
        {
            hc.snap.MoveImmediate();
            hc.clicked = go;
            hc.GoToAssembler(go.GetComponent<HangarTitanVisualizer>());
        }
    }

    /// <summary>
    /// This is a sort comparison in which a negative result puts a first. The keys apply in order:
    /// current tutorial titan, modified collections, owned titans, complete titans, uncollected
    /// before collected, then category and class ascending for uncollected titans, and last of all
    /// power descending.
    /// </summary>
    public int CompareTitansCollectionHangar(TitanCollectionData a, TitanCollectionData b)
    {
        var activeBattleTutorial = TutorialManager.instance.activeBattleTutorial;

        if (activeBattleTutorial != 0)
        {
            // Battle tutorial step n reads the key id_titan_battletutorial_n, so step 3 reads
            // id_titan_battletutorial_3; a missing key skips this rule.
            var tutorialStep = "id_titan_battletutorial_" + activeBattleTutorial;

            if (GameDataManager.Instance.tutorialConsts.ContainsKey(tutorialStep))
            {
                int toDestroyTitanId = GameDataManager.Instance.tutorialConsts[tutorialStep].AsInt;
                if (toDestroyTitanId == a.id)
                {
                    return -1;
                }

                if (toDestroyTitanId == b.id)
                {
                    return 1;
                }
            }
        }

        // COUNT means no context tutorial is active; otherwise the lowercased enum name selects
        // the constant key.
        if (TutorialManager.instance.activeContextTutorial != ContextTutorials.COUNT)
        {
            var tutorialStep = TutorialManager.instance.activeContextTutorial.ToString().ToLower();
            var tutorialConst = "id_titan_contexttutorial_" + tutorialStep;
            if (GameDataManager.Instance.tutorialConsts.ContainsKey(tutorialConst))
            {
                int toDestroyTitanId = GameDataManager.Instance.tutorialConsts[tutorialConst].AsInt;
                if (toDestroyTitanId == a.id)
                {
                    return -1;
                }

                if (toDestroyTitanId == b.id)
                {
                    return 1;
                }
            }
        }

        bool isModifiedA = PlayerManager.Instance.player.modifiedCollections.Contains(a.id);
        bool isModifiedB = PlayerManager.Instance.player.modifiedCollections.Contains(b.id);

        if (isModifiedA != isModifiedB)
        {
            // true.CompareTo(false) is 1, so the negation puts modified collections first: a
            // modified and b not gives -1.
            return -isModifiedA.CompareTo(isModifiedB);
        }

        Titan titanA = null;
        PlayerManager.Instance.player.titans.TryGetValue(a.id.ToString(), out titanA);
        Titan titanB = null;
        PlayerManager.Instance.player.titans.TryGetValue(b.id.ToString(), out titanB);

        // After these two checks either both titans exist or neither does, so titanB is
        // dereferenced below only when titanA is non-null too.
        if (titanA != null && titanB == null)
        {
            return -1;
        }

        if (titanA == null && titanB != null)
        {
            return 1;
        }

        bool hasAllPiecesA = false;
        bool hasAllPiecesB = false;

        bool aCollected = false;
        bool bCollected = false;

        uint powerA = 0;
        uint powerB = 0;

        // Unowned pairs keep the defaults false, false and 0, so they fall through to the category
        // and class comparison.
        if (titanA != null)
        {
            hasAllPiecesA = titanA.HasAllPieces();
            hasAllPiecesB = titanB.HasAllPieces();

            aCollected = titanA.collected;
            bCollected = titanB.collected;

            powerA = titanA.power;
            powerB = titanB.power;
        }

        if (hasAllPiecesA != hasAllPiecesB)
        {
            return -hasAllPiecesA.CompareTo(hasAllPiecesB);
        }

        if (aCollected != bCollected)
        {
            // This comparison is not negated: false sorts before true, so titans still waiting to
            // be collected come before collected ones.
            return aCollected.CompareTo(bCollected);
        }

        if (!aCollected)
        {
            var categoryA = a.category;
            var categoryB = b.category;

            if (categoryA != categoryB)
            {
                return categoryA.CompareTo(categoryB);
            }

            var classA = a.titanClass;
            var classB = b.titanClass;

            if (classA != classB)
            {
                return classA.CompareTo(classB);
            }
        }

        // The negation puts higher power first; for example powers 500 and 300 give -1, so a comes
        // first. Two unowned titans with equal category and class compare as equal.
        return -powerA.CompareTo(powerB);
    }
}
