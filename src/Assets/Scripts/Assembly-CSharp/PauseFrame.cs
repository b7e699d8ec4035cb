/*
 * Slides a UI panel over 0.3 s from a start to an end anchored position when it is enabled, either
 * at once or after a real-time delay. ReverseMove slides it back and then deactivates it. On
 * iPhone the iPhone positions are used whenever iPhoneStartPos is not zero. The tweens use
 * estimated time, so Time.timeScale does not affect them. OnDisable snaps the panel back to its
 * start position, ready for the next enable.
 */
using UnityEngine;
using System.Collections;

public class PauseFrame : MonoBehaviour
{
	public Vector2 startPos;
	public Vector2 endPos;
	public Vector2 iPhoneStartPos;
	public Vector2 iPhoneEndPos;
	public float delay;




	void OnEnable()
	{
		// A delay of exactly 0 starts the slide in the same frame; any other value goes through
		// WaitBeforeTrigger, which waits in real seconds.
		if(delay == 0)
		{
			GetComponent<RectTransform>().anchoredPosition = Tools.Is_iPhone() && iPhoneStartPos!=Vector2.zero ? iPhoneStartPos : startPos;
			LeanTween.move(GetComponent<RectTransform>(), Tools.Is_iPhone() && iPhoneStartPos!=Vector2.zero ? iPhoneEndPos : endPos, 0.3f).setEase (LeanTweenType.easeOutCirc).setUseEstimatedTime(true);
		}
		else
		{
			StartCoroutine(WaitBeforeTrigger(delay));
		}

	}

	IEnumerator WaitBeforeTrigger(float dealy)
	{
		yield return StartCoroutine (Tools.WaitForRealSeconds (dealy));
		GetComponent<RectTransform>().anchoredPosition = Tools.Is_iPhone() && iPhoneStartPos!=Vector2.zero ? iPhoneStartPos : startPos;
		LeanTween.move(GetComponent<RectTransform>(), Tools.Is_iPhone() && iPhoneStartPos!=Vector2.zero ? iPhoneEndPos : endPos, 0.3f).setEase (LeanTweenType.easeOutCirc).setUseEstimatedTime(true);
		
	}
		


	public void ReverseMove()
	{
		LeanTween.move(GetComponent<RectTransform>(), Tools.Is_iPhone() && iPhoneStartPos!=Vector2.zero ? iPhoneStartPos : startPos, 0.3f).setEase (LeanTweenType.easeInCirc).setOnComplete(()=>TurnOff()).setUseEstimatedTime(true);
	}


	private void TurnOff()
	{
		gameObject.SetActive(false);
	}

	void OnDisable()
	{
		GetComponent<RectTransform>().anchoredPosition = Tools.Is_iPhone() && iPhoneStartPos!=Vector2.zero ? iPhoneStartPos : startPos;
	}
}
