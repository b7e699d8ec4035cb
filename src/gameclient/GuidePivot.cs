/*
 * Pulses the object's local scale with iTween, ignoring time scale. Start grows it over 0.4 s and
 * its completion calls onComplete, which shrinks it and names Start as its own completion, so the
 * two alternate for as long as the object is active.
 */
using UnityEngine;

public class HandGlowControl : MonoBehaviour 
{

	public bool dragfinger;
	void Start () 
	{
		float scaleTime = 0.4f;
		// With dragfinger it pulses between 1.22 and 1.45, otherwise between 1.39474 and 1.69474.
		float bigScale = dragfinger ? 1.45f : 1.69474f;
        iTween.ScaleTo(gameObject, 
            iTween.Hash("scale", new Vector3(bigScale, bigScale, bigScale),
                        "time", scaleTime, "easetype", iTween.EaseType.linear,
                        "oncomplete", "onComplete", "islocal", true, "ignoretimescale", true));

        
	}

    private void onComplete()
    {
        float scaleTime = 0.4f;
        float smallScale = dragfinger ? 1.22f : 1.39474f;
        iTween.ScaleTo(gameObject,
                       iTween.Hash("scale", new Vector3(smallScale, smallScale, smallScale),
                                   "time", scaleTime, "easetype", iTween.EaseType.linear,
                                   "oncomplete", "Start", "islocal", true, "ignoretimescale", true));
    }

}
