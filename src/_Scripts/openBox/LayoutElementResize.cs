using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class LayoutElementResize : MonoBehaviour
{
	// Moves the LayoutElement's preferred width from 'from' to 'to' at 'speed' (units per second) after 'delay' seconds.
	public IEnumerator StartResize(float to, float from, float speed, float delay)
	{
		LayoutElement element = GetComponent<LayoutElement>();
		element.preferredWidth = from;
		if (delay > 0f)
			yield return new WaitForSeconds(delay);
		while (element.preferredWidth != to) {
			element.preferredWidth = Mathf.MoveTowards(element.preferredWidth, to, Mathf.Abs(speed) * Time.deltaTime);
			yield return null;
		}
	}
}
