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

	// The editor starts on the alliance's defense level: its turrets, slots and titans, then the wonder's map the server keeps.
	void Start() {
		DefenseBuildingData data = GameDataManager.Instance.allianceData.defenseBuildingData[Mathf.Max(1, allianceInfo["alliance"]["level"].AsInt)];
		GridControl.instance.InitObjects();
		GridControl.instance.InitScenario();
		AllianceDefenseEditorManager.instance.Init(data.turrets, data.slots, data.slot_turrets, data.maxTitans);
		AllianceDefenseEditorManager.instance.CreateScenario();
	}

	void OnDestroy() {
		if (instance == this) instance = null;
	}

	public void Quit() {
		SoundManager.instance.CallBeforeLoadLevel();
		ConnectionManager.Instance.LoadLevelWithIndicator(SceneLoaderHelper.AllianceScene);
	}

	// Leaving the war's editing saves the wonder's map (the owner's changes), then goes back.
	public void ContinueQuit() {
		AllianceDefenseEditorManager.instance.SaveScenario(json => Quit(), msg => Quit());
	}
}
