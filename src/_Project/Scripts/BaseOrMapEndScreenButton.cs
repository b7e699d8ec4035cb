/*
 * Handles the end-of-battle button. It picks the next scene from the battle mode and result, shows
 * the loading panel, and when the panel is done it saves the player and loads that scene. A PvE
 * event goes to the main menu, and PvP replaces a radar target with the main menu. A normal battle
 * either retries with the surviving titans or returns to the radar or the menu. A retry with no
 * titan left standing hides the titan objects behind a repair alert instead.
 */
using System.Collections.Generic;
using UnityEngine;


public class BaseOrMapEndScreenButton : MonoBehaviour
{
    public string sceneToLoad;
    public List<GameObject> titans;
    /// <summary>
    /// Filled in the same order as titans when they are hidden, and read back by index in
    /// TurnOnTitans.
    /// </summary>
    public List<Vector3> initialPositionsTitans = new List<Vector3>();
    /// <summary>
    /// When set, the normal battle path tries to start the same level again instead of leaving.
    /// </summary>
    public bool tryAgain;

    public void OnClick()
    {
        GlobalVariables.IGNORE_NEXT_TAP_ON_GRID = true;
        Time.timeScale = 1;
        SoundManager.instance.PlayClick(ButtonClicks.CONFIRM);

        if (TutorialManager.instance.active)
        {
            TutorialManager.instance.arrowControl.gameObject.SetActive(false);
        }

        Time.timeScale = 1;

        if (MegaManagerBattle.instance.isPveEvent)
        {
            sceneToLoad = "MainMenuSceneAndroid";
            GlobalVariables.PveEvents.GoToPveEvents = true;
        }
        else if (MegaManagerBattle.instance.isPvP)
        {
            if (SceneLoaderHelper.GetPlatformSceneName(sceneToLoad) == "RadarScene")
            {
                sceneToLoad = "MainMenuSceneAndroid";
            }
        }
        else
        {
            // A retry needs at least one selected titan with armor above zero; null slots are
            // skipped.
            if (!MegaManagerBattle.instance.isSelfDefenseTest && tryAgain)
            {
                bool someAlive = false;
                for (int i = 0; i < GlobalVariables.SELECTED_TITANS.Length; i++)
                {
                    Titan titam = GlobalVariables.SELECTED_TITANS[i];
                    if (titam != null && titam.armor > 0)
                    {
                        someAlive = true;
                        break;
                    }
                }

                if (!someAlive)
                {
                    // Titans are pushed 5000 units up to hide them behind the alert while their
                    // positions are stored. TurnOnTitans, passed to the alert as its callback,
                    // puts them back.
                    for (int i = 0; i < titans.Count; i++)
                    {
                        GameObject g = titans[i];
                        initialPositionsTitans.Add(g.transform.localPosition);
                        g.transform.localPosition += Vector3.up * 5000f;
                    }

                    PopupManager.Instance.ShowAlertPopup(LocalizationManager.Instance.GetText("tid_title_need_repair_titans"), LocalizationManager.Instance.GetText("tid_desc_need_repair_titans"), TurnOnTitans, true, false);
                    return;
                }

                // This path sends the start command itself and returns before the shared ending
                // below.
                sceneToLoad = "BattleEditor";
                UILoadingPanelControl.instance.callback = onCompletedLoadingScreen;
                UILoadingPanelControl.instance.showHide(true);

                EndSequenceManager.instance.ManagePlayerXp();

                // Keeps only titans with armor above zero; for example, three selected titans with
                // one at 0 armor become two.
                List<Titan> aliveTitans = new List<Titan>();
                for (int i = 0; i < GlobalVariables.SELECTED_TITANS.Length; i++)
                {
                    if (GlobalVariables.SELECTED_TITANS[i] != null && GlobalVariables.SELECTED_TITANS[i].armor > 0)
                    {
                        aliveTitans.Add(GlobalVariables.SELECTED_TITANS[i]);
                    }
                }

                GlobalVariables.SELECTED_TITANS = aliveTitans.ToArray();
                CommandManager.Instance.SendPVEStartCommand(GlobalVariables.ruinLevelGenerationData.levelId, aliveTitans, false);
                return;
            }

            // Goes to the radar unless this battle completed the level for the first time with a
            // nonzero direction, in which case it goes to the main menu.
            if (!EndSequenceManager.instance.IsLevelCompletedForFirstTime || GlobalVariables.ruinLevelGenerationData.direction == 0)
            {
                sceneToLoad = "RadarScene";
            }
            else
            {
                sceneToLoad = "MainMenuSceneAndroid";
            }
        }
        
        UILoadingPanelControl.instance.callback = onCompletedLoadingScreen;
        UILoadingPanelControl.instance.showHide(true);

        EndSequenceManager.instance.ManagePlayerXp();
    }

    /// <summary>
    /// Adds up the unlocked reward rows for the current level, putting field u into buxxs and field
    /// t into nuke. For example, first time plus full completion with u of 100 and 50 gives 150
    /// buxxs. PvP replaces the sums with its own values, which are zero in a self-defense test, and
    /// PvE events get nothing.
    /// </summary>
    private void ManageResourcesFDromBattle()
    {
        if (MegaManagerBattle.instance.isPveEvent)
        {
            return;
        }

        int buxxsToAdd = 0;
        int nukeToAdd = 0;

        bool[] rewardTypes = EndSequenceManager.instance.GetTheRewardTypes();
        if (rewardTypes[0]) //First Time
        {
            buxxsToAdd += GameDataManager.Instance.mapRewardsData[MapRewardsType.FIRST_TIME][GlobalVariables.ruinLevelGenerationData.levelId].u;
            nukeToAdd += GameDataManager.Instance.mapRewardsData[MapRewardsType.FIRST_TIME][GlobalVariables.ruinLevelGenerationData.levelId].t;
        }

        if (rewardTypes[1])  //For 100%
        {
            buxxsToAdd += GameDataManager.Instance.mapRewardsData[MapRewardsType.FOR_100_PERCENT][GlobalVariables.ruinLevelGenerationData.levelId].u;
            nukeToAdd += GameDataManager.Instance.mapRewardsData[MapRewardsType.FOR_100_PERCENT][GlobalVariables.ruinLevelGenerationData.levelId].t;
        }

        if (rewardTypes[2])  //Other
        {
            buxxsToAdd += GameDataManager.Instance.mapRewardsData[MapRewardsType.ANY_OTHER][GlobalVariables.ruinLevelGenerationData.levelId].u;
            nukeToAdd += GameDataManager.Instance.mapRewardsData[MapRewardsType.ANY_OTHER][GlobalVariables.ruinLevelGenerationData.levelId].t;
        }

        // The reason tags the grant; for example, level 12 gives "pve_12", or "autobattle_12"
        // after an autobattle.
        string reason = string.Empty;

        if (MegaManagerBattle.instance.isPvP)
        {
            buxxsToAdd = GlobalVariables.PvP.U;
            nukeToAdd = GlobalVariables.PvP.T;

            if (MegaManagerBattle.instance.isSelfDefenseTest)
            {
                buxxsToAdd = 0;
                nukeToAdd = 0;
            }

            reason = "pvp";
        }
        else if (EndSequenceManager.instance != null && EndSequenceManager.instance.wasAutobattle)
        {
            reason = "autobattle_" + GlobalVariables.ruinLevelGenerationData.levelId;
        }
        else
        {
            reason = "pve_" + GlobalVariables.ruinLevelGenerationData.levelId;
        }

        // Both amounts are passed by reference, so this call may change them using the main base
        // level before they are granted.
        Tools.CheckIfAddResources(ref nukeToAdd, ref buxxsToAdd, PlayerManager.Instance.player.GetBuildingLevelByBuildingType(BuildingType.MAIN_BASE));

        // The reward is granted only when addTheRewardGlobal is set; AddResources takes nuke
        // before buxxs.
        if (EndSequenceManager.instance.addTheRewardGlobal)
        {
            PlayerManager.Instance.player.AddResources(nukeToAdd, buxxsToAdd, 0, false, reason, "pve", false);
        }
    }

    public void TurnOnTitans()
    {
        for (int i = 0; i < titans.Count; i++)
        {
            titans[i].transform.localPosition = initialPositionsTitans[i];
        }
    }

    /// <summary>
    /// Runs once the loading panel is shown. It resets time scale and pause, and refreshes goals
    /// after a first conquest of the level just won outside PvP and events. Then it saves the
    /// player and loads the chosen scene.
    /// </summary>
    void onCompletedLoadingScreen()
    {
        UILoadingPanelControl.SHOW_ON_LOAD = true;

        Time.timeScale = 1;
        GlobalVariables.PAUSE = false;

        if (!MegaManagerBattle.instance.isPvP && !MegaManagerBattle.instance.isPveEvent && !SingleMapController.WAS_CONQUERED && GlobalVariables.LEVEL_WON == GlobalVariables.ruinLevelGenerationData.levelId)
        {
            bool sectorCompleted = PlayerManager.Instance.player.SectorComplete(GlobalVariables.ruinLevelGenerationData.sector);

            if (SingleMapController.ruins == null || SingleMapController.ruins.Count == 0)
            {
                sectorCompleted = false;
            }
            GoalsManager.instance.RefreshGoals();
        }

        MegaManager.Instance.topBar.DeactivateBuildingInfo();
        PlayerManager.Instance.player.SaveData();

        // The PvP exit target is checked last, so it overrides any scene chosen in OnClick.
        if (GlobalVariables.PvP.EXIT_TARGET == PvPExitTarget.ALLIANCE)
        {
            sceneToLoad = "AllianceSceneAndroid";
        }
        else if (GlobalVariables.PvP.EXIT_TARGET == PvPExitTarget.SELF_DEFENSES)
        {
            sceneToLoad = "DefenseEditorAndroid";
        }

        GlobalObservableWK.Notify(EObserverMessageWK.EndBattleScreenEnds, this, null);
        ConnectionManager.Instance.LoadLevelWithIndicator(sceneToLoad);
    }
}
