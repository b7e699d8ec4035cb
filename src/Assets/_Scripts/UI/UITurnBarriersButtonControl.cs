/*
 * Plays a click, flips the global barriers flag, then reloads the active scene.
 */
using UnityEngine;
using UnityEngine.UI;

public class UITurnBarriersButtonControl : MonoBehaviour
{
	public void OnClick()
	{
		SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
		GlobalVariables.BARRIERS_ON = !GlobalVariables.BARRIERS_ON;
		SceneLoaderHelper.LoadScene(SceneLoaderHelper.GetActiveSceneName());
	}
}
