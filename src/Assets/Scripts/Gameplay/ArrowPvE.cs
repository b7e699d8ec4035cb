/*
 * Keeps a bobbing arrow over a world object: it tweens its "Back" child up and down forever and
 * re-places itself at the target's screen position every frame.
 */
using UnityEngine;

public class ArrowPvE : MonoBehaviour
{
	public Transform target;

	private RectTransform _rectTransform;

	private void Awake()
	{
		_rectTransform = GetComponent<RectTransform>();
		// The Back child rises by one twenty-fifth of the screen height, for example 40 units on a
		// 1000-pixel screen, over 0.7 seconds and then returns.
		LeanTween.move(transform.Find("Back").GetComponent<RectTransform>(), transform.Find("Back").GetComponent<RectTransform>().anchoredPosition + Vector2.up * ((float)Screen.height / 25f), 0.7f).setEase(LeanTweenType.linear).setLoopPingPong();
	}

	private void LateUpdate()
	{
		updatePosition();
	}

	public void updatePosition()
	{
		_rectTransform.anchoredPosition3D = Tools.GetScreenPositionFromWorldPosition(target.position);
		_rectTransform.localRotation = Quaternion.Euler(0f, 0f, 0f);
	}
}
