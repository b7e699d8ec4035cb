using UnityEngine;

// The bubble over a defense picked in the defense editor (one at a time); follows its defense on screen.
public class UIBubbleDefenseControl : MonoBehaviour {
	public static UIBubbleDefenseControl LAST_DEFENSE_BUBBLE;
	public GameObject myDefenseToDelete;
	public string defenseName;

	void Awake() {
		LAST_DEFENSE_BUBBLE = this;
	}

	void LateUpdate() {
		if (myDefenseToDelete == null) {
			destroy();
			return;
		}
		GetComponent<RectTransform>().anchoredPosition3D = Tools.GetScreenPositionFromWorldPosition(myDefenseToDelete.transform.position, Screen.height / 10f);
	}

	public void destroy() {
		if (LAST_DEFENSE_BUBBLE == this) LAST_DEFENSE_BUBBLE = null;
		Destroy(gameObject);
	}
}
