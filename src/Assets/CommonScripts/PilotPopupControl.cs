/*
 * Tutorial pilot speech bubble that types its localized text one character at a time, places
 * itself by screen fraction and moves the tutorial on after a tap or a timeout. Init stops any
 * running coroutines, resets the text and decides how the step ends. AnimateText, BlebLe and
 * HideIt run as coroutines on real time. Update turns a single ended touch into finishing the
 * typing, moving on and calling the callback.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;

public class PilotPopupControl : MonoBehaviour 
{
    public int y;
    public int yText;
    public int yImage;

    public GameObject backObj;
    public Text pilotNameText;
    public Text buttonText;
    public GameObject buttonObject;
	private System.Action callback;
	private bool justTap;
	private bool hide_after_time;
	private float hideFAterThisPlease;

	public List<GameObject> slotHighlights = new List<GameObject>();

	public Text[] speachTexts;

    public GameObject txtUL;
    public GameObject txtUR;
    public GameObject txtDL;
    public GameObject txtDR;

	private void OnDestroy()
	{
		pilotNameText = null;
		for (int i = 0; i < speachTexts.Length; i++) 
		{
			speachTexts[i] = null;
		}
		buttonText = null;
		buttonObject = null;
		backObj = null;
        txtUL = null;
        txtUR = null;
        txtDL = null;
        txtDR = null;
	}

	/// <summary>
	/// Stored from the unposue argument; previous holds the anchored position while a delayed popup
	/// is parked out of view.
	/// </summary>
	bool unpfysu;
	Vector3 previous;

    /// <summary>
    /// Coroutines are started and stopped by string name, which is what lets the StopCoroutine
    /// calls here end ones from an earlier Init.
    /// </summary>
    public void Init(float typingDelay, Vector2 position, string speachTid, string buttonTid, TutorialStepTouchScreen touchStep, TextAnchor anchor = TextAnchor.UpperRight, System.Action callback = null, bool justTap = false, float delay = 0, bool unposue = false, bool hide_after_time = false, bool slots_highlight = false)
    {
		this.hide_after_time = hide_after_time;
		unpfysu = unposue;
		_typingEffectDelay = typingDelay;
		StopCoroutine ("BlebLe");
		StopCoroutine ("HideIt");
		TutorialManager.instance.pilotPopupControl.GetComponent<RectTransform> ().anchoredPosition3D = Vector3.zero; // return back everything if it happen to be
		StopCoroutine ("AnimateText");
		_speachTextFull = LocalizationManager.Instance.GetText (speachTid);
		_speachTextToShow = string.Empty;
		for (int i = 0; i < speachTexts.Length; i++) 
		{
			speachTexts [i].text = string.Empty;
		}
		if (delay == 0)
		StartCoroutine ("AnimateText");

		this.callback = callback;
		this.justTap = justTap;
		// Reads as (justTap && unposue) || hide_after_time, so hide_after_time alone also starts
		// the 2.5 s auto-hide.
		if (justTap && unposue || hide_after_time)
			StartCoroutine ("HideIt");
        
       

        txtUL.gameObject.SetActive(anchor == TextAnchor.UpperLeft);      
        txtUR.gameObject.SetActive(anchor==TextAnchor.UpperRight);
        txtDL.gameObject.SetActive(anchor == TextAnchor.LowerLeft);
        txtDR.gameObject.SetActive(anchor == TextAnchor.LowerRight);

		// Position is a fraction of the screen size: with a width of 1000, an x of -0.4 puts the
		// popup at -400.
		Vector2 resultPos = new Vector2 (position.x * Constants.ScreenWidth, position.y * Constants.ScreenHeight);
		GetComponent<RectTransform> ().anchoredPosition = resultPos;
		Debug.LogFormat ("<color=green>Screen width {0}  position {1}   final {2}</color>", Screen.width, position.x, GetComponent<RectTransform> ().anchoredPosition.x);
        
        // Either a touch step takes over, or a button label is set, or a popup that is not
        // tap-to-continue moves the tutorial on at once. In all three cases the button object is
        // left inactive.
        if (touchStep != null)
        {
            buttonObject.SetActive(false);
            touchStep.Start();
        }
		else if (!string.IsNullOrEmpty (buttonTid)) 
		{
			buttonObject.SetActive (false);
			buttonText.text = LocalizationManager.Instance.GetText (buttonTid);
		}
        else if (!justTap)
        {
            buttonObject.SetActive(false);
            TutorialManager.instance.keepForNexttouchStep = true;
            TutorialManager.instance.GoToNextStep();
        }

		// A delayed popup is pushed 10000 units right, out of view; BlebLe restores it and starts
		// typing after the delay.
		if (delay != 0f)
		{
			previous = TutorialManager.instance.pilotPopupControl.GetComponent<RectTransform> ().anchoredPosition3D;
			TutorialManager.instance.pilotPopupControl.GetComponent<RectTransform> ().anchoredPosition3D += Vector3.right * 10000;
			StartCoroutine ("BlebLe", delay);
		}


		if (slots_highlight) 
		{
			foreach (GameObject item in ObjectCreationManager.instance.slotsObjects) 
			{
				// One flash per slot, 0.01 above it, kept in slotHighlights.
				GameObject highLightHere = ObjectsInstantiator.LoadObject (EffectsManager.instance.slotFlash, item.transform.position + Vector3.up * 0.01f, EffectsManager.instance.slotFlash.transform.rotation);
				highLightHere.SetActive (true);
				slotHighlights.Add (highLightHere);
			}
		}

    }

	IEnumerator BlebLe(float delay)
	{
		yield return StartCoroutine (Tools.WaitForRealSeconds (delay));
		TutorialManager.instance.pilotPopupControl.GetComponent<RectTransform> ().anchoredPosition3D = previous;
		StartCoroutine ("AnimateText");
	}

	/// <summary>
	/// Hides after 2.5 real seconds, and moves on only when a battle or context tutorial is active.
	/// </summary>
	IEnumerator HideIt()
	{
		yield return StartCoroutine (Tools.WaitForRealSeconds (2.5f));
		gameObject.SetActive (false);
		if (TutorialManager.instance.activeBattleTutorial != 0 || TutorialManager.instance.activeContextTutorial != ContextTutorials.COUNT)
			TutorialManager.instance.GoToNextStep ();
		
	}

	string _speachTextFull;
	string _speachTextToShow;

	float _typingEffectDelay;
	bool animationFinished;

	/// <summary>
	/// With delay d each character waits d, so an 11-character line at 0.05 fills in over about
	/// 0.55 s. A zero or negative delay shows the whole text at once, and an empty text skips the
	/// loop.
	/// </summary>
	IEnumerator AnimateText()
	{
		int chars = 1;
		animationFinished = false;

		if (_typingEffectDelay <= 0f)
		{
			_speachTextToShow = _speachTextFull; 
			for (int i = 0; i < speachTexts.Length; i++) 
			{
				speachTexts [i].text = _speachTextToShow;
			}
		}
		else
		{
			while(_speachTextToShow.Length != _speachTextFull.Length)
			{
				yield return StartCoroutine(Tools.WaitForRealSeconds(_typingEffectDelay));
				_speachTextToShow = _speachTextFull.Substring (0, chars);
				chars++;
				for (int i = 0; i < speachTexts.Length; i++) 
				{
					speachTexts [i].text = _speachTextToShow;
				}
			}
		}
		animationFinished = true;
	}

	void Update()
	{
		if (Input.touchCount == 1)
		{

			if (Input.GetTouch (0).phase == TouchPhase.Ended)
			{

				StopCoroutine ("AnimateText");

				for (int i = 0; i < speachTexts.Length; i++) 
				{
					speachTexts [i].text = _speachTextFull;
				}
				// A tap while typing only completes the text and swallows the next grid tap, with
				// no step change and no callback.
				if (!animationFinished)
				{	
					animationFinished = true;
					GlobalVariables.IGNORE_NEXT_TAP_ON_GRID = true;
					return;
				}
				else
				{

	                // Tap-to-continue popups move on or hide themselves, unless auto-hide is on or
	                // the different-accounts popup is showing.
	                if (justTap && !hide_after_time && !PopupManager.Instance.popupDifferentAccounts.gameObject.activeInHierarchy)
	                {
						if (TutorialStepPilotDialog.lastOneWaitStep != null)
						{
							TutorialStepPilotDialog.lastOneWaitStep.doNotSetCondition = true;
						}
						
						if (TutorialManager.instance.activeBattleTutorial != 0 || TutorialManager.instance.activeContextTutorial != ContextTutorials.COUNT)
						TutorialManager.instance.GoToNextStep ();
						else
	                    gameObject.SetActive(false);
	                    
	                    GlobalVariables.IGNORE_NEXT_TAP_ON_GRID = true;
	                }
				}
                // Runs on every ended single touch once typing has finished, whether or not the
                // popup moved on.
                if (callback != null)
                {
                    callback();
                }
            }
        }
    }
}
