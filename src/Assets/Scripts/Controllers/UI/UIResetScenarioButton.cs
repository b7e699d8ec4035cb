/*
 * A debug button that works only in play mode: in priority order, it reloads the active scene,
 * forces a win, toggles grid tile IDs, or loses the game.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIResetScenarioButton : MonoBehaviour {

	public bool win;
	public bool tileID;
	public bool reset = true;

	public void OnClick(){
		SoundManager.instance.PlayClick (ButtonClicks.NORMAL);
		if (GlobalVariables.IN_PLAY_MODE) { //Debug keys only on play mode
			if (reset) {
				SceneLoaderHelper.LoadScene(SceneLoaderHelper.GetActiveSceneName());
			} else if (win) {
				EndSequenceManager.instance.StartEndSequence (true,false);
			} else if(tileID) {
				GridControl.instance.showTileID = !GridControl.instance.showTileID;
			}else{
				PlayModeUIControl.instance.LoseGame(false);
			}
		}
	}
}
