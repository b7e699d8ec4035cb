/*
 * Drives a hangar titan card for the main hangar, working through the HangarTitanVisualizer passed
 * to every hook. AwakeLogic strips the credit cost from both speed-up buttons so that they show
 * text only. UpdateLogic then ticks the assembly and repair timers against the server timestamp,
 * switching between free and paid speed-up text and blinking the timer and action labels.
 * RefreshDataPanelsLogic chooses which panels and which mesh style to show from the titan's
 * assembly and repair fields. InitSetMaterialsLogic paints missing parts with the class's phantom
 * material and highlights parts marked as modified.
 */
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

public class CommonHangarVisualizerLogic : IChangableHangarVisualizerLogic
{
    public void AwakeLogic(HangarTitanVisualizer hangarVisualizer)
    {
        // Both speed-up buttons lose their credit icon and amount, and their label is recentred at
        // zero offset; UpdateLogic later passes 0 as their cost.
        PayCreditsButton assembleSpeedUp = hangarVisualizer.assembleSpeedUp;

        Object.Destroy(assembleSpeedUp.transform.Find("icon_cr").gameObject);
        Object.Destroy(assembleSpeedUp.transform.Find("credits").gameObject);
        assembleSpeedUp.transform.Find("Text").GetComponent<RectTransform>().anchoredPosition = Vector2.zero;

        hangarVisualizer.SetUpSpeedupBtnText(
          assembleSpeedUp.transform.Find("Text").GetComponent<Text>(), TextAnchor.MiddleCenter);

        PayCreditsButton speedButton = hangarVisualizer.speedButton;

        Object.Destroy(speedButton.transform.Find("icon_cr").gameObject);
        Object.Destroy(speedButton.transform.Find("credits").gameObject);
        speedButton.transform.Find("Text").GetComponent<RectTransform>().anchoredPosition = Vector2.zero;

        hangarVisualizer.SetUpSpeedupRepairBtnText(
          speedButton.transform.Find("Text").GetComponent<Text>(), TextAnchor.MiddleCenter);
    }

    public void UpdateLogic(HangarTitanVisualizer hangarVisualizer)
    {
        int serverTime = Utils.GetTimestamp();
        Titan titan = hangarVisualizer.titan;

        // This branch applies only when the titan has all its pieces, is not yet collected and
        // collect holds a timestamp; collect == -1 is the state in which RefreshDataPanelsLogic
        // offers the assemble button instead.
        if (titan != null && !titan.collected && titan.HasAllPieces() && titan.collect > -1)
        {
            int timeLeft = titan.collect - serverTime;

            // Remaining time is rounded up to whole minutes before it is compared with the free
            // speed-up threshold; for example 125 s becomes 3 minutes, which is free when
            // SPEEDUP_FREE is 3 or more.
            if (Mathf.CeilToInt(timeLeft / 60f) <= GameDataManager.Instance.GetGlobal(GLOBAL.SPEEDUP_FREE).AsInt)
            {
                hangarVisualizer.SetSpeedupBtnString(LocalizationManager.Instance.GetText("tid_speedup_free"));
            }
            else
            {
                hangarVisualizer.SetSpeedupBtnString(LocalizationManager.Instance.GetText("tid_speedup_not_free"));
            }

            PayCreditsButton assembleSpeedUp = hangarVisualizer.assembleSpeedUp;
            PayResourcesButton assembleButton = hangarVisualizer.assembleButton;
            Slider assembleProgressBar = hangarVisualizer.assembleProgressBar;
            Text lblTimerAssembler = hangarVisualizer.lblTimerAssembler;

            if (timeLeft > 0)
            {
                lblTimerAssembler.text = Utils.SecondsToTimer(timeLeft);
                int speedupCost = 0;
                assembleSpeedUp.SetValues(speedupCost, true);
                assembleButton.gameObject.SetActive(false);
                // The bar runs from collect - cost[3] up to collect, so cost[3] serves as the
                // assembly duration; the 0.12 floor keeps a sliver of the bar visible at the
                // start.
                assembleProgressBar.value =
                  Mathf.Max(0.12f, Utils.GetProgressBarValue(titan.collect - titan.cost[3], titan.cost[3], null));
                hangarVisualizer.ShowSparks(serverTime);
            }
            else
            {
                // Once the time is up, the timer UI gives way to the claim button, and the
                // tutorial advances if it is waiting on its speed-up step.
                assembleProgressBar.gameObject.SetActive(false);
                assembleSpeedUp.gameObject.SetActive(false);
                hangarVisualizer.claimAssembled.gameObject.SetActive(true);

                if (TutorialManager.instance.active &&
                    TutorialManager.instance.stepId ==
                    GameDataManager.Instance.tutorialConsts["tutorial_step_speedup"].AsInt)
                {
                    TutorialManager.instance.GoToNextStep(true);
                }
            }

            // The parity of the remaining seconds swaps the timer label and the action label every
            // second. Once the time is negative, an odd value gives -1 % 2 == -1 in C#, so both
            // labels are hidden.
            int blink = Mathf.RoundToInt(timeLeft);
            lblTimerAssembler.gameObject.SetActive(blink % 2 == 0);
            hangarVisualizer.lblActionAssembler.gameObject.SetActive(blink % 2 == 1);
        }

        if (titan != null)
        {
            // A positive endRepairTs marks a repair in progress; once the server time reaches it,
            // the repair is finished and the card's data is refreshed.
            if (titan.endRepairTs > 0 && titan.endRepairTs <= serverTime)
            {
                titan.FinishRepaired();
                hangarVisualizer.RefreshData();
            }
            else if (titan.endRepairTs > 0)
            {
                Text lblTimerRepair = hangarVisualizer.lblTimerRepair;
                // This uses the same scheme as assembly: repairCost[2] is the repair duration, and
                // the bar starts at endRepairTs minus that duration; the repair timer label is
                // passed to the progress helper.
                hangarVisualizer.repairProgressBar.value = Mathf.Max(0.12f,
                  Utils.GetProgressBarValue(titan.endRepairTs - titan.repairCost[2], titan.repairCost[2],
                    lblTimerRepair));
                int serverTimeLeft = titan.endRepairTs - serverTime;

                if (Mathf.CeilToInt(serverTimeLeft / 60f) <=
                    GameDataManager.Instance.GetGlobal(GLOBAL.SPEEDUP_FREE).AsInt)
                {
                    hangarVisualizer.SetSpeedupRepairBtnString(LocalizationManager.Instance.GetText("tid_speedup_free"));
                }
                else
                {
                    hangarVisualizer.SetSpeedupRepairBtnString(LocalizationManager.Instance.GetText("tid_speedup_not_free"));
                }

                // This is the same one-second blink as the assembly timer, including the
                // negative-odd case.
                int blink = Mathf.RoundToInt(serverTimeLeft);
                lblTimerRepair.gameObject.SetActive(blink % 2 == 0);
                hangarVisualizer.lblActionRepair.gameObject.SetActive(blink % 2 == 1);
                int speedupCost = 0;
                hangarVisualizer.speedButton.SetValues(speedupCost, true);
            }
        }
    }

    public void PreInitLogic(HangarTitanVisualizer hangarVisualizer)
    {
    }

    public Titan GetTitanRT(HangarTitanVisualizer hangarVisualizer)
    {
        TitanCollectionData collectionData = hangarVisualizer.collectionData;
        Titan titan;
        // Titans are keyed by the collection id as a string; a collection the player does not own
        // yields null.
        if (PlayerManager.Instance.player.titans.ContainsKey(collectionData.id.ToString()))
        {
            titan = PlayerManager.Instance.player.titans[collectionData.id.ToString()];
        }
        else
        {
            titan = null;
        }

        return titan;
    }

    public HangarBuilding GetAssembler(HangarTitanVisualizer hangarVisualizer)
    {
        return (HangarBuilding) PlayerManager.Instance.GetBuildingByBuldingType(BuildingType.HANGAR);
    }

    public void InitSetMaterialsLogic(HangarTitanVisualizer hangarVisualizer, Titan rt)
    {
        Mech mech = hangarVisualizer.GetMech();
        Titan titan = hangarVisualizer.titan;

        // The phantom material depends on the titan class; newPieceColor starts as fully
        // transparent white and is passed to the highlight shader together with the shared
        // new-piece colour.
        Material phantomMaterial = SharedImagesManagerEx.Instance.GetPhantomMaterial(hangarVisualizer.collectionTitan.titanClass);
        var newPieceColor = Color.white;
        newPieceColor.a = 0;
        Debug.LogFormat("<color=yellow>{0}</color>", phantomMaterial);

        // With no owned titan the whole mech is phantom. Otherwise body, legs and both arms are
        // checked one by one: a missing part gets the phantom material, a part whose uid is in
        // modifiedTitanParts gets the new-piece shader, and any other part keeps its material.
        if (titan == null)
        {
            mech.SetMaterial(phantomMaterial);
        }
        else
        {
            if (titan.body == null)
            {
                mech.SetMaterialBodyPart(phantomMaterial, TitanPartType.BODY, TitanArm.NONE);
            }
            else if (PlayerManager.Instance.player.modifiedTitanParts.Contains(titan.body.uid))
            {
                mech.SetShaderBodyPart(SharedImagesManagerEx.Instance.newPieceShader, TitanPartType.BODY,
                  TitanArm.NONE, newPieceColor, SharedImagesManagerEx.Instance.newPieceColor);
            }

            if (titan.legs == null)
            {
                mech.SetMaterialBodyPart(phantomMaterial, TitanPartType.LEGS, TitanArm.NONE);
            }
            else if (PlayerManager.Instance.player.modifiedTitanParts.Contains(titan.legs.uid))
            {
                mech.SetShaderBodyPart(SharedImagesManagerEx.Instance.newPieceShader, TitanPartType.LEGS, TitanArm.NONE,
                  newPieceColor, SharedImagesManagerEx.Instance.newPieceColor);
            }

            if (titan.arm_left == null)
            {
                mech.SetMaterialBodyPart(phantomMaterial, TitanPartType.ARM, TitanArm.LEFT);
            }
            else if (PlayerManager.Instance.player.modifiedTitanParts.Contains(titan.arm_left.uid))
            {
                mech.SetShaderBodyPart(SharedImagesManagerEx.Instance.newPieceShader, TitanPartType.ARM, TitanArm.LEFT,
                  newPieceColor, SharedImagesManagerEx.Instance.newPieceColor);
            }

            if (titan.arm_right == null)
            {
                mech.SetMaterialBodyPart(phantomMaterial, TitanPartType.ARM, TitanArm.RIGHT);
            }
            else if (PlayerManager.Instance.player.modifiedTitanParts.Contains(titan.arm_right.uid))
            {
                mech.SetShaderBodyPart(SharedImagesManagerEx.Instance.newPieceShader, TitanPartType.ARM, TitanArm.RIGHT,
                  newPieceColor, SharedImagesManagerEx.Instance.newPieceColor);
            }
        }

        // This runs once every part has its material, in both branches.
        hangarVisualizer.StoreInitMaterials();
    }

    public void InitEndLogic(HangarTitanVisualizer hangarVisualizer, bool delayShow)
    {
        Mech mech = hangarVisualizer.GetMech();

        // With delayShow the mech is hidden now and ShowTitan is scheduled one second later
        // through LeanTween; without it the mech is only made active if it is not already.
        if (delayShow)
        {
            if (mech.gameObject.activeSelf)
            {
                mech.gameObject.SetActive(false);
            }

            LeanTween.delayedCall(1f, hangarVisualizer.ShowTitan);
        }
        else
        {
            if (mech.gameObject.activeSelf)
            {
                return;
            }

            mech.gameObject.SetActive(true);
        }
    }

    public void RefreshDataPanelsLogic(HangarTitanVisualizer hangarVisualizer)
    {
        Titan titan = hangarVisualizer.titan;
        Slider lifeProgressBar = hangarVisualizer.lifeProgressBar;

        PayResourcesButton repairButton = hangarVisualizer.repairButton;
        Slider repairProgressBar = hangarVisualizer.repairProgressBar;
        GameObject lblDestroyed = hangarVisualizer.lblDestroyed;
        PayCreditsButton speedButton = hangarVisualizer.speedButton;
        PayCreditsButton assembleSpeedUp = hangarVisualizer.assembleSpeedUp;
        Slider assembleProgressBar = hangarVisualizer.assembleProgressBar;
        Button claimAssembled = hangarVisualizer.claimAssembled;
        PayResourcesButton assembleButton = hangarVisualizer.assembleButton;

        // Branches are tested in order and the first match wins, so the later repair branches see
        // only titans that did not match the assembly checks. All branches but the damaged one set
        // the nine panel flags at once through SetPanelsState.
        if (titan == null || !titan.HasAllPieces())
        {
            hangarVisualizer.SetPanelsState(false, false, false, false, false, false, false, false, false);
            hangarVisualizer.NormalMesh();
        }
        else if (!titan.collected && titan.collect > -1)
        {
            hangarVisualizer.SetPanelsState(false, false, false, false, false, true, true, false, false);
            hangarVisualizer.NormalMesh();
        }
        else if (!titan.collected && titan.HasAllPieces() && titan.collect == -1)
        {
            hangarVisualizer.SetPanelsState(false, false, false, false, false, false, false, false, true);
            titan.CalculateCost();
            assembleButton.SetValues(titan.cost[1], titan.cost[2], true);
            hangarVisualizer.NormalMesh();
        }
        else if (titan.endRepairTs == -1 || titan.endRepairTs == 0 && titan.armor == 0)
        {
            hangarVisualizer.SetPanelsState(false, true, false, true, false, false, false, false, false);
            hangarVisualizer.SetRepairCost();
            hangarVisualizer.GrayMesh(false);
        }
        else if (titan.endRepairTs == 0 && titan.armor == titan.stats.armor)
        {
            hangarVisualizer.SetPanelsState(true, false, false, false, false, false, false, false, false);
            hangarVisualizer.NormalMesh();
        }
        else if (titan.endRepairTs == 0 && titan.armor < titan.stats.armor)
        {
            lifeProgressBar.gameObject.SetActive(true);
            repairButton.gameObject.SetActive(true);
            hangarVisualizer.SetRepairCost();
            repairProgressBar.gameObject.SetActive(false);
            lblDestroyed.SetActive(false);
            speedButton.gameObject.SetActive(false);
            assembleSpeedUp.gameObject.SetActive(false);
            assembleProgressBar.gameObject.SetActive(false);
            claimAssembled.gameObject.SetActive(false);
            assembleButton.gameObject.SetActive(false);
            Debug.Log("armor : " + titan.armor + " stats armor: " + titan.stats.armor);
            hangarVisualizer.NormalMesh();
        }
        else if (titan.endRepairTs > 0)
        {
            hangarVisualizer.SetPanelsState(false, false, true, false, true, false, false, false, false);
            hangarVisualizer.GrayMesh(true);
        }
    }

    public void SetLifeOuter(HangarTitanVisualizer hangarVisualizer)
    {
        hangarVisualizer.SetLife();
    }

    public void SetRepairCostButtonValues(HangarTitanVisualizer hangarVisualizer, int[] cost)
    {
        // cost[0] and cost[1] become the repair button's two values.
        hangarVisualizer.repairButton.SetValues(cost[0], cost[1], true);
    }

    public void PilotPressedOuter(HangarTitanVisualizer hangarVisualizer, IHangarController controller)
    {
        // Plays a click, then lets the controller open the assembler for this card.
        SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
        controller.GoToAssembler(hangarVisualizer);
    }
}
