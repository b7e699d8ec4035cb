using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ImageFader : MonoBehaviour
{
	// Fades the Image's alpha from 'from' to 'to' at 'speed' (alpha per second) after 'delay' seconds.
	public IEnumerator StartFade(float to, float from, float speed, float delay = 0f, Action callback = null)
	{
		Image image = GetComponent<Image>();
		Color c = image.color;
		c.a = from;
		image.color = c;
		if (delay > 0f)
			yield return new WaitForSeconds(delay);
		for (float t = 0f; t < 1f; t += Time.deltaTime * speed) {
			c.a = Mathf.Lerp(from, to, t);
			image.color = c;
			yield return null;
		}
		c.a = to;
		image.color = c;
		if (callback != null)
			callback();
	}
}
