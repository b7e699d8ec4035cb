/*
 * Runs the defense editing panel. On start it fills the MegaManager top bar with the defense
 * building's data. The home button runs a loading screen, and when it completes the edited defense
 * is saved before the main menu or alliance scene loads. GlobalVariables.Defense.GO_TO_ALLIANCES
 * chooses both the editor that saves and the scene that follows.
 */
using UnityEngine;

public class DefenseController : MenuPanelController
{
	
	public static bool forceEditor = false;
	private DefenseBuilding pb;

	protected override void OnDestroyInternal ()
	{
		pb = null;
	}

	// Use this for initialization
	void Start ()
	{
		showUpgradePopup = true;
		MegaManager.Instance.callerPanel = this;
        // The top bar gets both the game-data definition and the player's own defense building,
        // with PVP hidden and resources shown.
        MegaManager.Instance.topBar.SetBuildingInfo(GameDataManager.Instance.GetBuildingByType(BuildingType.DEFENSE), PlayerManager.Instance.GetBuildingByBuldingType(BuildingType.DEFENSE));
        MegaManager.Instance.topBar.HidePVP();
        MegaManager.Instance.topBar.ShowResources();
    }
	
	#region implemented abstract members of MenuPanelController
	public override void Init3D ()
	{
	}

	public override void Unload3D ()
	{
	}

	public override bool CanUpgrade ()
	{
		return true;
	}
	
	public override void UpgradePreFinished (){}

	public override InfoPanelType GetInfoPanelType ()
	{
		return InfoPanelType.MAIN_MENU;
	}
	
	public override void Init ()
	{
		// pb caches the player's defense building cast to DefenseBuilding; UpgradeStarted calls
		// Init again to refresh it.
		pb = (DefenseBuilding)PlayerManager.Instance.player.GetBuildingByBuildingType(BuildingType.DEFENSE);
	}
	
	public override void UpgradeFinished ()
	{
		MegaManager.Instance.UpdateTopBar();
		MegaManagerDefense.instance.ReLoad();
	}
	
	public override void UpgradeStarted ()
	{
		Init();
	}
	
	public override void PopupOpened ()
	{
	}
	
	public override void PopupClosed ()
	{
	}
	
	public override void OnExit ()
	{
		initialized = false;
	}
	#endregion

	private void ChangeStatus ()
	{
	}
	
	#region implemented abstract members of ControllerBase
	public override bool HomePressed ()
	{
        // The panel is left only when CheckMapObjects passes, but true is returned either way, so
        // the home press always counts as handled.
        if (SaveLoadManager.CheckMapObjects())
        {
            MegaManager.Instance.currentPlayerBuilding = null;
            MegaManager.Instance.topBar.currentBuilding = null;
            MegaManager.Instance.callerPanel = null;
            MegaManager.Instance.topBar.DeactivateBuildingInfo();
            SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
            // Time is unpaused before the loading screen shows, and the callback runs with no
            // wait.
            Time.timeScale = 1;
            UILoadingPanelControl.instance.waitBeforeCallback = 0;
            UILoadingPanelControl.instance.callback = onCompletedLoadingScreen;
            UILoadingPanelControl.instance.showHide(true);
        }

		return true;
	}
	
	private void onCompletedLoadingScreen ()
	{
		UILoadingPanelControl.SHOW_ON_LOAD = true;
		Time.timeScale = 1;
		GlobalVariables.PAUSE = false;
		Handheld.StartActivityIndicator ();
        // Alliance defenses are saved only during initial editing, and both the success and
        // failure callbacks go on to LoadMainMenu; otherwise ContinueQuit takes over and
        // LoadMainMenu is not called from here.
        if (GlobalVariables.Defense.GO_TO_ALLIANCES) {
            if (MegaManagerAllianceDefense.INITIAL_EDITING)
                AllianceDefenseEditorManager.instance.SaveScenario (Saved, NotSaved);
            else
                MegaManagerAllianceDefense.instance.ContinueQuit ();
        } else {
            // The regular defense is saved first, and LoadMainMenu runs as the save's callback.
            DefenseEditorManager.instance.SaveScenario (LoadMainMenu);
        }

	}
	
	private void Saved (SimpleJSON.JSONClass json)
	{
		Debug.Log (json.ToString ());
		LoadMainMenu ();
	}
	
	private void NotSaved (string msg)
	{
		Debug.Log (msg);
		LoadMainMenu ();
	}
	
	private void LoadMainMenu ()
	{
		MegaManager.Instance.topBar.DeactivateBuildingInfo();
		SoundManager.instance.CallBeforeLoadLevel();
        // The same flag that chose the save path picks the scene.
        if (GlobalVariables.Defense.GO_TO_ALLIANCES)
        {
            ConnectionManager.Instance.LoadLevelWithIndicator("AllianceSceneAndroid");
        }
        else
        {
            ConnectionManager.Instance.LoadLevelWithIndicator("MainMenuSceneAndroid");
        }
	}
	
	#endregion

	private void Update ()
	{
		if (!initialized) {
			return;
		}
	}
}
