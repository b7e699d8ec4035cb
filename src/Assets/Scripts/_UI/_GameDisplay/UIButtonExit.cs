/*
 * Exit button for two contexts. In the defense editor it shows the loading panel once, then saves
 * and moves to the alliance or main menu scene. In battle it pauses and opens the pause popup, but
 * only in play mode and outside the tutorial. Static press counters are shared by all instances
 * and reset whenever one awakens.
 */
using UnityEngine;

public class UIButtonExit : MonoBehaviour
{
  public static bool WAS_THIS_TOUCHED_PREVIOUSLY;
  public static int TOUCHED_IN_THE_ROW = 0;
  public bool defenseEditor;
  private bool _touched;

  private void Awake()
  {
    UIButtonExit.WAS_THIS_TOUCHED_PREVIOUSLY = false;
    UIButtonExit.TOUCHED_IN_THE_ROW = 0;
  }

  public void OnClick()
  {
    SoundManager.instance.PlayClick(ButtonClicks.BACK);
    // TOUCHED_IN_THE_ROW becomes 1 on the first press after a reset; because
    // WAS_THIS_TOUCHED_PREVIOUSLY then stays true, every later press sets it back to 0.
    if (!UIButtonExit.WAS_THIS_TOUCHED_PREVIOUSLY)
      ++UIButtonExit.TOUCHED_IN_THE_ROW;
    else
      UIButtonExit.TOUCHED_IN_THE_ROW = 0;
    UIButtonExit.WAS_THIS_TOUCHED_PREVIOUSLY = true;
    if (this.defenseEditor)
    {
      // _touched ensures the editor exit runs only once per button.
      if (this._touched)
        return;
      this._touched = true;
      SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
      Time.timeScale = 1f;
      // The callback runs as soon as the loading panel reports done, with no extra wait.
      UILoadingPanelControl.instance.waitBeforeCallback = 0.0f;
      UILoadingPanelControl.instance.callback = new UILoadingPanelControl.CallBack(this.onCompletedLoadingScreen);
      UILoadingPanelControl.instance.showHide(true);
    }
    else
    {
      if (!GlobalVariables.IN_PLAY_MODE || TutorialManager.instance.active)
        return;
      SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
      UIBattlePauseButtonControl.instance.startStopPause(true);
      UIManager.instance.hideShowPausePopup(true);
    }
  }

  private void onCompletedLoadingScreen()
  {
    UILoadingPanelControl.SHOW_ON_LOAD = true;
    Time.timeScale = 1f;
    GlobalVariables.PAUSE = false;
    // Alliance defense: a first-time edit saves the scenario and leaves on either success or
    // failure; otherwise ContinueQuit handles leaving. Other defense edits save and then load the
    // main menu.
    if (this.defenseEditor)
    {
      Handheld.StartActivityIndicator();
      if (GlobalVariables.Defense.GO_TO_ALLIANCES)
      {
        if (MegaManagerAllianceDefense.INITIAL_EDITING)
          AllianceDefenseEditorManager.instance.SaveScenario(new System.Action<SimpleJSON.JSONClass>(this.Saved), new System.Action<string>(this.NotSaved));
        else
          MegaManagerAllianceDefense.instance.ContinueQuit();
      }
      else
        DefenseEditorManager.instance.SaveScenario(new System.Action(this.LoadMainMenu));
    }
    else
      ConnectionManager.Instance.LoadLevelWithIndicator("MainMenuSceneAndroid");
  }

  /// <summary>
  /// Logs the save reply and leaves.
  /// </summary>
  private void Saved(SimpleJSON.JSONClass json)
  {
    Debug.Log((object) json.ToString());
    this.LoadMainMenu();
  }

  /// <summary>
  /// A failed save is only logged; the exit continues anyway.
  /// </summary>
  private void NotSaved(string msg)
  {
    Debug.Log((object) msg);
    this.LoadMainMenu();
  }

  /// <summary>
  /// Scene choice follows GO_TO_ALLIANCES: the alliance scene if set, otherwise the main menu.
  /// </summary>
  private void LoadMainMenu()
  {
    MegaManager.Instance.topBar.DeactivateBuildingInfo();
    SoundManager.instance.CallBeforeLoadLevel();
    if (GlobalVariables.Defense.GO_TO_ALLIANCES)
      ConnectionManager.Instance.LoadLevelWithIndicator("AllianceSceneAndroid");
    else
      ConnectionManager.Instance.LoadLevelWithIndicator("MainMenuSceneAndroid");
  }
}
