/*
 * Plays a click sound, then reloads the currently active scene.
 */
using UnityEngine;

public class UIPlayAgainButtonControl : MonoBehaviour {

    public void OnClick() {
        SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
        SceneLoaderHelper.LoadScene(SceneLoaderHelper.GetActiveSceneName());
    }
}
