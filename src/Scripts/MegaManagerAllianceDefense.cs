using SimpleJSON;
using UnityEngine;

// Manager of the alliance defense editor scene: the alliance being edited, its titans on the map, the way back to the alliance scene.
public class MegaManagerAllianceDefense : MonoBehaviour {
	public static MegaManagerAllianceDefense instance;
	public static bool INITIAL_EDITING;
	public static int myRank;
	public static JSONClass allianceInfo, titansFromMap;
	public bool doNotShowPopup;

	void Awake() {
		instance = this;
	}

	void OnDestroy() {
		if (instance == this) instance = null;
	}

	public void Quit() {
		SoundManager.instance.CallBeforeLoadLevel();
		ConnectionManager.Instance.LoadLevelWithIndicator(SceneLoaderHelper.AllianceScene);
	}

	public void ContinueQuit() {
		Quit();
	}
}
