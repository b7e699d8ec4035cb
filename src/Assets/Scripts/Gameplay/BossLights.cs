/*
 * Makes an image pulse by easing its alpha toward 0, then back toward 1, and so on.
 */
using UnityEngine.UI;
using UnityEngine;

public class BossLights : MonoBehaviour
{
	private Image image;

	private bool up;

	private float _alpha = 1f;

	private void Awake()
	{
		image = GetComponent<Image>();
	}

	/// <summary>
	/// A 10% lerp per frame takes about 44 frames to go from 1 to 0.01, so the speed of the pulse
	/// depends on the frame rate.
	/// </summary>
	private void Update()
	{
		if (up)
		{
			_alpha = Mathf.Lerp(_alpha, 1f, 0.1f);
			if (_alpha >= 0.99f)
			{
				up = false;
			}
		}
		else
		{
			_alpha = Mathf.Lerp(_alpha, 0f, 0.1f);
			if (_alpha <= 0.01f)
			{
				up = true;
			}
		}
		image.color = new Color(1f, 1f, 1f, _alpha);
	}
}
