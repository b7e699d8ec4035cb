/*
 * Backs the buttons of the pause popup's yes/no dialogs. A no button closes the popup and resumes
 * play; while enabled, it is also registered as the return handler. A yes button either retreats
 * from the battle as a loss or, as a home button, leaves through the loading panel. The panel's
 * completion callback saves the player and loads sceneToLoad. The try-again path restarts the
 * level with only the surviving titans, or hides the titan outlines behind an alert when none
 * survive.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class UIYesNoPopupPauseButtonControl : MonoBehaviour
{
	public string sceneToLoad;
	public bool yes = true;
	public bool homeButton = false;

	public List<GameObject> titans;
	public List <Vector3> initialPositionsTitans = new List<Vector3>();

	public bool tryAgain = false;

	private void OnEnable()
	{
		if (!yes)
			ReturnHandlersManager.RegisterHandler(ClossePressedHandler);
	}

	private void OnDisable()
	{
		if (!yes)
			ReturnHandlersManager.UnRegisterHandler(ClossePressedHandler);
	}
 
	public void OnClick()
	{
		// Once the game has finished, the field is overwritten, so the button acts as a no button
		// from then on.
		if (GlobalVariables.GAME_FINISHED)
			yes = false;

		SoundManager.instance.PlayClick(ButtonClicks.BACK);
		GlobalVariables.IGNORE_NEXT_TAP_ON_GRID = true;
		Time.timeScale = 1f;
		if (yes)
		{
			UIButtonExit.TOUCHED_IN_THE_ROW = 0;
			
			// A non-home yes is a retreat. It hides the popup and toggles pause, flags the retreat
			// for the end sequence, and assigns armor with the retreat multiplier. Then it ends
			// the battle as a loss.
			if (!homeButton)
			{
				
				UIManager.instance.hideShowPausePopup(false);
				UIBattlePauseButtonControl.instance.startStopPause();
				
				EndSequenceManager.instance._fromReqatreatButton = true;
				EndSequenceManager.instance.AssignArmor(MegaManagerBattle.instance.armorRetreatMultiplier);
				PlayModeUIControl.instance.LoseGame();
				
				return;
			}

			if (TutorialManager.instance.active)
			{
				TutorialManager.instance.arrowControl.gameObject.SetActive(false);
			}

			// When the tutorial is active and battleEntered is 1, the home button does nothing
			// beyond hiding the arrow.
			if (TutorialManager.instance.active && TutorialManager.instance.battleEntered == 1)
			{

			}
			else
			{
				Time.timeScale = 1f;
				// PvP replaces the radar scene with the main menu. Otherwise it resets the exit
				// target unless that target is the alliance.
				if (MegaManagerBattle.instance.isPvP)
				{
					if (SceneLoaderHelper.GetPlatformSceneName(sceneToLoad) == "RadarScene")
					{
						sceneToLoad = "MainMenuSceneAndroid";
					} else
					if (GlobalVariables.PvP.EXIT_TARGET != PvPExitTarget.ALLIANCE)
						GlobalVariables.PvP.EXIT_TARGET = PvPExitTarget.NULL;
				} else if (!MegaManagerBattle.instance.isSelfDefenseTest && tryAgain)
				{
					// Try again needs at least one selected titan with armor above zero. The first
					// one found switches sceneToLoad to BattleEditor.
					bool areTitansAlive = false;
					foreach (Titan titan in GlobalVariables.SELECTED_TITANS)
					{
						if (titan != null && titan.armor > 0)
						{
							sceneToLoad = "BattleEditor";
							areTitansAlive = true;
							break;
						}
					}

					
					if (!areTitansAlive)
					{
						// With no survivors, the outlines move up 5000 units. Their old positions
						// are stored in list order, so TurnOnTitans, passed as the alert's
						// callback, can put each back by index.
						foreach (GameObject titanOutline in titans)
						{
							initialPositionsTitans.Add(titanOutline.transform.localPosition);
							titanOutline.transform.localPosition += Vector3.up * 5000;
						}

						PopupManager.Instance.ShowAlertPopup(LocalizationManager.Instance.GetText("tid_title_need_repair_titans"),
							LocalizationManager.Instance.GetText("tid_desc_need_repair_titans"),
							TurnOnTitans, true);
					}
					else
					{
						UILoadingPanelControl.instance.callback = onCompletedLoadingScreen;
						UILoadingPanelControl.instance.showHide(true);
						// Drops null or zero-armor titans from the selection, so [A(50), null,
						// B(0)] becomes [A]. The level then starts with that list.
						List<Titan> notDestroyed = new List<Titan>();
						for (int i = 0; i < GlobalVariables.SELECTED_TITANS.Length; i++)
						{
							if (GlobalVariables.SELECTED_TITANS[i] != null &&
								GlobalVariables.SELECTED_TITANS[i].armor > 0.0f)
							{
								notDestroyed.Add(GlobalVariables.SELECTED_TITANS[i]);
							}
						}
						GlobalVariables.SELECTED_TITANS = notDestroyed.ToArray();

						CommandManager.Instance.SendPVEStartCommand(GlobalVariables.ruinLevelGenerationData.levelId,
							notDestroyed);

					}

					// Returns so the plain loading-panel path below doesn't also run.
					return;

				}

				UILoadingPanelControl.instance.callback = onCompletedLoadingScreen;
				UILoadingPanelControl.instance.showHide(true);
			}
		}
		else
		{
			UIManager.instance.hideShowPausePopup(false);
			UIBattlePauseButtonControl.instance.startStopPause();
			UIButtonExit.WAS_THIS_TOUCHED_PREVIOUSLY = false;
			if (UIButtonExit.TOUCHED_IN_THE_ROW >= 3)
			{
				UIButtonExit.TOUCHED_IN_THE_ROW = 0;
			}
		}
	}

	public void TurnOnTitans()
	{
		int i = 0;
		foreach (GameObject titanOutline in titans)
		{
			titanOutline.transform.localPosition = initialPositionsTitans[i];
			i++;
		}
	}


	/// <summary>
	/// Runs when the loading panel finishes. It clears pause and, outside PvP, refreshes goals if
	/// the current ruin level was just won and not already conquered. Then it saves and loads
	/// sceneToLoad, or the alliance scene when that is the PvP exit target.
	/// </summary>
	void onCompletedLoadingScreen()
	{
		UILoadingPanelControl.SHOW_ON_LOAD = true;
		Time.timeScale = 1f;
		GlobalVariables.PAUSE = false;
		if (!MegaManagerBattle.instance.isPvP && !SingleMapController.WAS_CONQUERED && GlobalVariables.LEVEL_WON == GlobalVariables.ruinLevelGenerationData.levelId)
		{
			bool sectorComplete = PlayerManager.Instance.player.SectorComplete(GlobalVariables.ruinLevelGenerationData.sector);

			if (SingleMapController.ruins == null || SingleMapController.ruins.Count == 0)
			{
				sectorComplete = false;
			}
			GoalsManager.instance.RefreshGoals();
		}

		MegaManager.Instance.topBar.DeactivateBuildingInfo();
		
		PlayerManager.Instance.player.SaveData();

		if (GlobalVariables.PvP.EXIT_TARGET == PvPExitTarget.ALLIANCE)
			sceneToLoad = "AllianceSceneAndroid";

		ConnectionManager.Instance.LoadLevelWithIndicator(sceneToLoad);
	}
	
	/// <summary>
	/// Registered only for no buttons. It acts like a tap and returns true.
	/// </summary>
	public bool ClossePressedHandler()
	{
		OnClick();
		return true;
	}
}
