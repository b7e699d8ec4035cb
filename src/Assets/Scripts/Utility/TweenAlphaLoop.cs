/*
 * Once Start has fetched the Image, pulses its alpha between initial and end every frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class TweenAlphaLoop : MonoBehaviour {

	public float initial = 0.7f;
	public float end = 1f;
	public float delay = 0.4f;
	public float duration = 2.0f;
	
	private Image img;
	private bool tweening;
	
	
	void Start () 
	{
		img = GetComponent<Image>();
		Color alphaColor = img.color;
		alphaColor.a = initial;
		tweening = true;
	}
	
	void Update () {
		if (tweening) {
			Color alphaColor = img.color;
			// PingPong runs from 0 to duration and back, but Lerp clamps t at 1. With duration 2,
			// alpha rises over one second, holds at end for two seconds, then falls over one.
			float t = Mathf.PingPong (Time.time + delay, duration);
			alphaColor.a = Mathf.Lerp(initial, end, t);
			img.color = alphaColor;
		}
	}
}
