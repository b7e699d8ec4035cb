using UnityEngine;
using UnityEngine.SceneManagement;

// Manager of the player's defense scene: starts the editor on the player's map; reloads it when a defense upgrade finishes.
public class MegaManagerDefense : MonoBehaviour {
	public static MegaManagerDefense instance;

	void Awake() {
		instance = this;
	}

	// The editor starts on the player's defense level: its turrets, slots and titans, then the map the server keeps.
	void Start() {
		DefenseBuildingData data = GameDataManager.Instance.defenseBuildingData[PlayerManager.Instance.GetBuildingByBuldingType(BuildingType.DEFENSE).currentLevel];
		GridControl.instance.InitObjects();
		GridControl.instance.InitScenario();
		DefenseEditorManager.instance.Init(data.turrets, data.slots, data.slot_turrets, data.maxTitans);
		DefenseEditorManager.instance.CreateScenario();
	}

	void OnDestroy() {
		if (instance == this) instance = null;
	}

	public void ReLoad() {
		SceneManager.LoadScene(SceneManager.GetActiveScene().name);
	}
}
