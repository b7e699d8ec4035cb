/*
 * Places a medal at its target's screen position once, in Awake, so target must already be
 * assigned there.
 */
using UnityEngine;

public class MedalPvE : MonoBehaviour
{
	public Transform target;

	private RectTransform _rectTransform;

	private void Awake()
	{
		_rectTransform = GetComponent<RectTransform>();
		updatePosition(false);
	}

	/// <summary>
	/// With no LateUpdate, the medal moves only when this method is called again.
	/// </summary>
	public void updatePosition(bool alternate = false)
	{
		alternate = true;
		Vector2 a = Vector2.zero;
		Vector2 b = Tools.GetScreenPositionFromWorldPosition(target.position);
		_rectTransform.anchoredPosition3D = b + a;
	}
}
