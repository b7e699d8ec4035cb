/*
 * Fades a range marker, or its "mesh" child when cone is set, in over 0.5 s, then out after delay,
 * and destroys it when the fade-out ends. All tweens ignore timescale. A one-finger tap that ends
 * with camera movement of at most 22 starts the fade-out early. The first such tap is swallowed by
 * _blockNextClick, so the second one is the one that counts.
 */
using UnityEngine;

public class RangePlaneDisapear : MonoBehaviour {

	public bool cone;
	public float delay;
	public bool untilTap;
	private bool _blockNextClick;
	private bool _finished;

	void Start()
	{
		_blockNextClick = true;
		// FadeFrom runs from alpha 0 up to the current alpha. Its callback, onCompleteFadeIn, then
		// queues the delayed fade-out.
		iTween.FadeFrom( !cone ? gameObject : transform.Find ("mesh").gameObject, iTween.Hash("time", 0.5f, "ignoretimescale", true, "alpha", 0f, "oncomplete", "onCompleteFadeIn", "easetype", iTween.EaseType.linear, "oncompletetarget", gameObject));
	}
	
	private void onCompleteFadeIn()
	{
		iTween.FadeTo( !cone ? gameObject : transform.Find ("mesh").gameObject, iTween.Hash("delay", delay, "time", 0.5f, "ignoretimescale", true, "alpha", 0f, "oncomplete", "onCompleteFadeOut", "easetype", iTween.EaseType.linear, "oncompletetarget", gameObject));
	}
	
	private void onCompleteFadeOut()
	{
		
		Destroy (gameObject);
	}
	
	void LateUpdate()
	{
		if(_finished)
		{
			return;
		}
		if(!_blockNextClick)
		{
			if(Input.touchCount == 1)
			{
				if(Input.GetTouch(0).phase == TouchPhase.Ended &&  Mathf.Abs(CameraControl.DELTA_MOVE) <= 22f)
				{
					// Setting _finished stops LateUpdate from queuing another fade once this one
					// has started.
					_finished = true;
					iTween.FadeTo(!cone ? gameObject : transform.Find ("mesh").gameObject, iTween.Hash("delay", delay, "time", 0.5f, "ignoretimescale", true, "alpha", 0f, "oncomplete", "onCompleteFadeOut", "easetype", iTween.EaseType.linear, "oncompletetarget", gameObject));
				}
			}
		}
		else
		{
			if(Input.touchCount == 1)
			{
				if(Input.GetTouch(0).phase == TouchPhase.Ended &&  Mathf.Abs(CameraControl.DELTA_MOVE) <= 22f)
				{
					_blockNextClick = false;
				}
			}
		}
	}
	
}
