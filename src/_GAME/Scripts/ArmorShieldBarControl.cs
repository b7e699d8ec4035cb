/*
 * Each LateUpdate pins this RectTransform to the screen point of target's position flattened to y
 * = 0, passing addY / 100 of the screen height as the offset.
 */
using UnityEngine;

public class ArmorShieldBarControl : MonoBehaviour
{
	public Transform target;
	public float addY;

	private RectTransform _myTransform;

	void Awake()
	{
		_myTransform = GetComponent<RectTransform>();
	}

	void LateUpdate()
	{
		if (target == null) {
			return;
		}

		_myTransform.anchoredPosition = (Vector2) Tools.GetScreenPositionFromWorldPosition(new Vector3(target.position.x, 0, target.position.z), addY / 100 * Screen.height);
	}
}
