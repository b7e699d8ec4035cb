/*
 * Sets a global add-all-skills flag, then reloads the current scene.
 */
using UnityEngine;

public class AnableAllSkills : MonoBehaviour {

	public void OnClick () {
        SetStatsManager.ADD_ALL_SKILLS = true;
        SceneLoaderHelper.LoadScene(SceneLoaderHelper.GetActiveSceneName());
	}
}
