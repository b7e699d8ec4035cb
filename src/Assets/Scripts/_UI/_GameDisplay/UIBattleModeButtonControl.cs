/*
 * Saves this button's modeID as the current battle mode and reloads the active scene, so the scene
 * starts again in that mode.
 */
using UnityEngine;

public class UIBattleModeButtonControl : MonoBehaviour
{
  public int modeID = 1;

  public void OnClick()
  {
    SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
    GlobalVariables.CURRENT_BATTLE_MODE = this.modeID;
    SceneLoaderHelper.LoadScene(SceneLoaderHelper.GetActiveSceneName());
  }
}
