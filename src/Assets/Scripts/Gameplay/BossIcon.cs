/*
 * Marks a boss on the map with a numbered sprite and glow, and keeps that marker over its world
 * target each frame.
 */
using UnityEngine.UI;
using UnityEngine;

public class BossIcon : MonoBehaviour
{
	public Sprite[] icons;

	public Sprite[] lights;

	public Transform target;

	private RectTransform _rectTransform;

	private void Awake()
	{
		_rectTransform = GetComponent<RectTransform>();
	}

	/// <summary>
	/// The id is 1-based, and any id at or past the icon count clamps to the last sprite; for
	/// example, 7 with 5 icons uses icons[4]. The lights array must be at least as long as icons.
	/// </summary>
	public void Init(int id)
	{
		if (id >= icons.Length)
		{
			id = icons.Length;
		}
		transform.Find("Back").GetComponent<Image>().sprite = icons[id - 1];
		transform.Find("Back").Find("Lights").GetComponent<Image>().sprite = lights[id - 1];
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
