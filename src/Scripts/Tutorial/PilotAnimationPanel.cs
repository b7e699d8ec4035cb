/*
 * Plays a pilot reveal. Init hides the listed objects and loads the pilot image, then after 0.2 s
 * the effect and a 0.8 s mask fade start. Alongside them, the pilot image scales up from 0.2 over
 * 1.5 s. When scaling ends, badge backs punch in, and one second later every listed object is
 * shown.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class PilotAnimationPanel : MonoBehaviour {

	public GameObject badge;
	public GameObject fxPilotShown;
	public Image pilotImage;
	public ImageColor maskBlackToWhite;
	public GameObject[] inactive;

	float time1 = 0.5f;
	float time2 = 0.75f;
	
    private void OnDestroy()
    {
        badge = null;
        fxPilotShown = null;
        maskBlackToWhite = null;

        CleanUpUtils.CleanUp(ref pilotImage);
        
        CleanUpUtils.CleanUp(ref inactive);
    }

	public void Init(string pilot)
	{
		// WaitForSeconds uses scaled time, so timeScale is set to 1 to keep the delays below
		// running.
		Time.timeScale = 1f;
		
		foreach (GameObject go in inactive)
		{
			if (go == null)
				continue;

			go.gameObject.SetActive(false);
		}
		
		SharedImagesManagerEx.Instance.SetPilotFull(pilotImage, pilot, false);
		pilotImage.gameObject.SetActive(false);

		StartCoroutine(WaitTillFade());
	}

	IEnumerator WaitTillFade()
	{
		yield return new WaitForSeconds(0.2f);
		StartPilotAnimation();
	}

	void StartPilotAnimation()
	{
		fxPilotShown.SetActive (true);
		pilotImage.gameObject.SetActive(true);
		maskBlackToWhite.gameObject.SetActive(true);

		StartCoroutine(maskBlackToWhite.StartFade(Color.white, Color.black, 0.8f, 0f, 1, OnCompleteFadePilot));
		
		// iTween calls OnCompleteScalePilot on this object by name when scaling ends, so that
		// method must stay public under this name.
		iTween.ScaleFrom(pilotImage.gameObject, iTween.Hash("time", 1.5f, "scale", Vector3.one * 0.2f, 
			"easetype", iTween.EaseType.linear, "oncompletetarget", gameObject, "oncomplete", "OnCompleteScalePilot"));
	}

	public void OnCompleteFadePilot()
	{
		maskBlackToWhite.gameObject.SetActive(false);
	}

	public void OnCompleteScalePilot()
	{
		pilotImage.color = Color.white;
		AnimationCompleted();
	}
	
	void AnimationCompleted()
	{
		foreach (GameObject go in inactive)
		{
			if (go == null)
				continue;

			// Badge backs appear first with a punch scale; the rest follow after one second.
			if (go.name.Contains("BadgeBack"))
			{
				go.gameObject.SetActive(true);
				iTween.PunchScale(go, go.transform.localScale * 1.5f, 0.9f);
			}

		}

		StartCoroutine(WaitBeforeShowButtons());
	}

	IEnumerator WaitBeforeShowButtons()
	{
		yield return new WaitForSeconds (1f);

		foreach (GameObject go in inactive)
		{
			if (go == null)
				continue;

			go.gameObject.SetActive(true);

		}
	}
}
