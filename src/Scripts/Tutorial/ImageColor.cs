using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ImageColor : MonoBehaviour
{
	// Changes the Image's colour from 'from' to 'to' at 'speed' (per second) after 'delay' seconds, 'times' times over.
	public IEnumerator StartFade(Color to, Color from, float speed, float delay, int times, Action callback = null)
	{
		Image image = GetComponent<Image>();
		image.color = from;
		if (delay > 0f)
			yield return new WaitForSeconds(delay);
		for (int i = 0; i < times; i++) {
			for (float t = 0f; t < 1f; t += Time.deltaTime * speed) {
				image.color = Color.Lerp(from, to, t);
				yield return null;
			}
		}
		image.color = to;
		if (callback != null)
			callback();
	}
}
