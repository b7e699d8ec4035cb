using UnityEngine;
using UnityEngine.SceneManagement;

// Manager of the player's defense scene; reloads it when a defense upgrade finishes.
public class MegaManagerDefense : MonoBehaviour {
	public static MegaManagerDefense instance;

	void Awake() {
		instance = this;
	}

	void OnDestroy() {
		if (instance == this) instance = null;
	}

	public void ReLoad() {
		SceneManager.LoadScene(SceneManager.GetActiveScene().name);
	}
}
