/*
 * Coroutine fader for a canvas group, which defaults to the one on the same object. StartFade
 * changes nothing unless run with StartCoroutine.
 */
using System;
using System.Collections;
using UnityEngine;

public class CanvasGroupFader : MonoBehaviour
{
	public CanvasGroup canvasGroup;
	public CanvasGroup cg { get { return canvasGroup; } }

	void Awake()
	{
		if (canvasGroup == null)
			canvasGroup = GetComponent<CanvasGroup>();
	}

	// Fades alpha from 'from' to 'to' at 'speed' (alpha per second) after 'delay' seconds.
	public IEnumerator StartFade(float to, float from, float speed, float delay = 0f, Action callback = null)
	{
		canvasGroup.alpha = from;
		if (delay > 0f)
			yield return new WaitForSeconds(delay);
		// Example: speed 2 fades in about half a second. speed must be positive or the loop never
		// ends. Afterwards alpha is set exactly to 'to', since the lerp stops short of it.
		for (float t = 0f; t < 1f; t += Time.deltaTime * speed) {
			canvasGroup.alpha = Mathf.Lerp(from, to, t);
			yield return null;
		}
		canvasGroup.alpha = to;
		if (callback != null)
			callback();
	}
}
