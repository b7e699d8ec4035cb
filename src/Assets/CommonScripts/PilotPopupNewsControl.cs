/*
 * Shows a news-style pilot popup. Awake remembers where the portrait, title and text sit; each
 * Init puts them back there, fills them and slides them in with easeOutExpo. Its button either
 * moves the tutorial on or runs a caller's action. Any single ended touch while the popup canvas
 * is hidden closes it and clicks toInvokeOnClick.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class PilotPopupNewsControl : MonoBehaviour
{
    public GameObject backObj;
    public Image pilotIcon;
    public Text lblTitleText;
    public Text speachText;
    public Button myButton;
    public Button toInvokeOnClick;
    public RectTransform rectTranformPilot;
    public RectTransform rectTranformTitle;
    public RectTransform rectTranformText;

    private Vector2 initialPosPilot;
    private Vector2 initialPosTitle;
    private Vector2 initialPosText;
    private UnityAction lastCallback;

    private void Awake ()
    {
        initialPosPilot = rectTranformPilot.anchoredPosition;
        initialPosTitle = rectTranformTitle.anchoredPosition;
        initialPosText = rectTranformText.anchoredPosition;
    }

	private void OnDestroy()
	{
		backObj = null;
		lblTitleText = null;
		speachText = null;
		CleanUpUtils.CleanUp (ref myButton);
		CleanUpUtils.CleanUp (ref toInvokeOnClick);
		CleanUpUtils.CleanUp (ref pilotIcon);
	}

    public void Init(string pilotName, string titleTid, string speachTid, bool dontInvke = false, UnityEngine.Events.UnityAction callback = null)
	{
        if(Tools.Is_iPhone())
        {
            // On iPhone the button moves to x 665 and the text slides to 420 instead of 303.
            myButton.GetComponent<RectTransform>().anchoredPosition = new Vector2(665, myButton.GetComponent<RectTransform>().anchoredPosition.y);
        }

        SharedImagesManagerEx.Instance.SetPilotFull(pilotIcon, pilotName, false);
        lblTitleText.text = LocalizationManager.Instance.GetText(titleTid);
        speachText.text = LocalizationManager.Instance.GetText(speachTid);

        //reset pos
        rectTranformPilot.anchoredPosition = initialPosPilot;
        rectTranformTitle.anchoredPosition = initialPosTitle;
        rectTranformText.anchoredPosition = initialPosText;

        //Animate
        LeanTween.move(rectTranformPilot, new Vector2(-426, rectTranformPilot.anchoredPosition.y), 0.8f).setEase(LeanTweenType.easeOutExpo);
        LeanTween.move(rectTranformTitle, new Vector2(303, rectTranformTitle.anchoredPosition.y), 0.8f).setEase(LeanTweenType.easeOutExpo);
        LeanTween.move(rectTranformText, new Vector2(Tools.Is_iPhone() ? 420 : 303, rectTranformText.anchoredPosition.y), 1.2f).setEase(LeanTweenType.easeOutExpo);

        // With dontInvke the tutorial-step listener is removed; this works because delegates for
        // the same method and target compare equal. A given callback replaces the one from the
        // previous Init, so only one stays attached.
        if (dontInvke)
        {
			if (callback == null) 
			{
				myButton.onClick.RemoveListener (TutorialManager.instance.GoToNextStep);
			} 
			else 
			{
				myButton.onClick.RemoveListener (TutorialManager.instance.GoToNextStep);
				if (lastCallback != null)
				{
					myButton.onClick.RemoveListener (lastCallback);
				}
				lastCallback = callback;
				myButton.onClick.AddListener (callback);
			}
        }
		else if (myButton.onClick.GetPersistentEventCount () == 0)
		{
			myButton.onClick.AddListener (TutorialManager.instance.GoToNextStep); 
		}
    }

	void Update()
	{
		if (Input.touchCount == 1)
		{
			// Skipped while the PopupManager canvas is active, so a tap meant for another popup
			// does not close this one.
			if (Input.GetTouch (0).phase == TouchPhase.Ended && !PopupManager.Instance.canvas.gameObject.activeSelf)
			{
				gameObject.SetActive (false);
				if (toInvokeOnClick != null)
				{
					toInvokeOnClick.onClick.Invoke ();
				}
			}
		}
	}
}
