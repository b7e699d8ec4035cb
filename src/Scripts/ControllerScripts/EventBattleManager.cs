using UnityEngine;

// Battle input helper: which titan or defense a tap points at.
public class EventBattleManager : MonoBehaviour {
	public static EventBattleManager instance;
	public float tapRadius = 60f;

	void Awake() {
		instance = this;
	}

	// the battle object drawn nearest to the screen point, within tapRadius pixels; the caller's own object counts too
	public GameObject getTheClossetsObjectInThisScreenPosition(Vector2 screenPosition, GameObject me) {
		GameObject best = null;
		float bestDist = tapRadius;
		Camera cam = Camera.main;
		if (cam == null) return null;
		foreach (var list in new[] { ObjectCreationManager.ALL_TITANS_ON_GRID, ObjectCreationManager.ALL_DEFENSES }) {
			if (list == null) continue;
			foreach (BattleObject o in list) {
				if (o == null || o.obj == null) continue;
				Vector3 p = cam.WorldToScreenPoint(o.obj.transform.position);
				float d = Vector2.Distance(screenPosition, new Vector2(p.x, p.y));
				if (d < bestDist) {
					bestDist = d;
					best = o.obj;
				}
			}
		}
		return best;
	}
}
