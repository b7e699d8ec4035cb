/*
 * Draws a translucent square under each finger on the screen. Setup must run first to pick the
 * panel and camera. Update gets or creates one Image per finger id, moves it to the touch, resets
 * it when the touch begins, and fades and shrinks it after a delay when the touch ends. Images are
 * reused per finger id and are only hidden when the component is disabled.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class VisualTapComponent : MonoBehaviour
{
	public RectTransform _touchesPanel;
	private Camera _cam;
	public Vector2 _panelSize;
	public Vector3 _halfPanelSize;
	[SerializeField] private float _tapSize = 100f;
	[SerializeField] private float _tapLifetime = 0.5f;
	[SerializeField] private float _tapFadeTime = 0.1f;
	[SerializeField] private Color _tapColor = new Color(1f, 0f, 0f, 0.25f);
	private Dictionary<int, RectTransform> _tapsDict = new Dictionary<int, RectTransform>();

	public void Setup(Transform adminPanelTr)
	{
		_touchesPanel = adminPanelTr.parent as RectTransform;
		_cam = Camera.main;

		_panelSize = _touchesPanel.sizeDelta;
		_halfPanelSize = _panelSize * 0.5f;
	}

	private void OnDisable()
	{
		foreach (RectTransform rt in _tapsDict.Values)
		{
			rt.gameObject.SetActive(false);
		}
	}

	private void Update()
	{
		for (int i=0; i<Input.touchCount; i++)
		{
			Touch t = Input.GetTouch(i);
			RectTransform rt = GetVisualTap(t.fingerId);
			rt.localPosition = GetTouchPos(t.position);

			switch (t.phase)
			{
			case TouchPhase.Began: ResetTap(rt); break;
			case TouchPhase.Ended: case TouchPhase.Canceled: FinishTap(rt); break;
			default: break;
			}
		}
	}

	/// <summary>
	/// Maps screen pixels to a position around the panel's pivot. The viewport range 0..1 becomes
	/// -1..1, with Lerp clamping touches outside the screen, and is then scaled by half the panel
	/// size. For example, x 0.75 on a panel 1080 wide gives 270.
	/// </summary>
	private Vector3 GetTouchPos(Vector3 posInPixels)
	{
		Vector3 posInPercent = _cam.ScreenToViewportPoint(posInPixels);
		posInPercent = new Vector3(Mathf.Lerp(-1f, 1f, posInPercent.x), Mathf.Lerp(-1f, 1f, posInPercent.y), 0f);
		return new Vector3(posInPercent.x * _halfPanelSize.x, posInPercent.y * _halfPanelSize.y, 0f);
	}

	private RectTransform GetVisualTap(int fingerId)
	{
		if (_tapsDict.ContainsKey(fingerId))
		{
			return _tapsDict[fingerId];
		}

		Image im = new GameObject("Tap "+fingerId).AddComponent<Image>();
		im.raycastTarget = false;
		RectTransform rt = im.rectTransform;
		rt.SetParent(_touchesPanel, false);
		rt.sizeDelta = new Vector2(_tapSize, _tapSize);

		_tapsDict.Add(fingerId, rt);
		return rt;
	}

	private void ResetTap(RectTransform tap)
	{
		tap.gameObject.SetActive(true);
		tap.GetComponent<Image>().color = _tapColor;
		tap.localScale = Vector3.one;
		// Cancelling stops a fade still pending from this finger's earlier tap, which would
		// otherwise fade and shrink the new one.
		LeanTween.cancel(tap.gameObject);
	}

	private void FinishTap(RectTransform tap)
	{
		LeanTween.alpha(tap, 0f, _tapFadeTime).setDelay(_tapLifetime);
		LeanTween.scale(tap, Vector3.zero, _tapFadeTime).setDelay(_tapLifetime);
	}
}
