/*
 * Plays an artifact reward sequence. Init resets the views and starts a chain: the card grows from
 * the source piece's scale to pieceScale while the background fades in, then the data canvas fades
 * in, then root slides from the hidden to the shown position. When the slide completes, Moved and
 * AnimFinished enable the fullscreen button and restore normal time. Clicked runs both fades with
 * swapped end values and scales the card back, and closeCallback runs once the data canvas fade
 * ends. animInProgress limits the tap-to-hurry handling in Update to the running sequence.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using SimpleJSON;

public class ArtifactCelebration : MonoBehaviour
{
    public FullCardArtifact fullCard;
	public GameObject root;
	public Transform transformHidden;
	public Transform transformShown;
    public Text lblTitanLevel;
	public GameObject fullscreenButton;	

    ArtifactCelebrationData celebration;
    Action closeCallback;

    float realPieceScale;

    public CanvasGroupFader bgCanvas;
    public CanvasGroupFader dataCanvas;

    public float pieceScale = 0.8f;
    float downSpeed = 0.5f;
    float tFade = 0.15f;

    bool animInProgress = false;

	void OnDestroy()
	{
		fullCard = null;
		root = null;
		transformHidden = null;
		transformShown = null;
		CleanPilot();
		fullscreenButton = null;
		bgCanvas = null;
	}

	void CleanPilot()
	{
	}

	void InstantiateTitan()
	{
		CleanPilot ();
	}
	
	public void Init(ArtifactCelebrationData aCelebration, GameObject piece, Action aCloseCallback = null)
    {
        animInProgress = false;

        celebration = aCelebration;
        closeCallback = aCloseCallback;
        fullCard.Init(celebration.artifact);
        root.transform.localPosition = transformHidden.localPosition;
		fullscreenButton.gameObject.SetActive(false);

        bgCanvas.canvasGroup.alpha = 0;
        dataCanvas.canvasGroup.alpha = 0;
        // The level is passed plus one, so a stored level of 0 is shown as 1.
        lblTitanLevel.text = LocalizationManager.Instance.GetText("tid_celebration_titan_level", celebration.level + 1);
        fullCard.gameObject.transform.localScale = piece.transform.localScale;
        // Only the x component is kept; StartFadingOut scales the card back to this value on all
        // three axes.
        realPieceScale = piece.transform.localScale.x;

        animInProgress = true;

        StartFadeInBg();
	}

    public void StartFadeInBg()
    {
        LeanTween.scale(fullCard.gameObject, Vector3.one * pieceScale, tFade);
        // The speed argument is 1/tFade, about 6.67 with the default 0.15, and StartFadeData is
        // handed to the fader so the data fade follows this one.
        StartCoroutine(bgCanvas.StartFade(1, 0, 1/tFade, 0, StartFadeData));
    }

    public void StartFadeData()
    {
        StartCoroutine(dataCanvas.StartFade(1, 0, 1/tFade, 0, StartAnim));
    }

	public void StartAnim()
	{
        LeanTween.moveLocal(root, transformShown.localPosition, downSpeed).setOnComplete(Moved);
	}

    public void Moved()
    {
        AnimFinished();
    }

	public void AnimFinished()
	{
		fullscreenButton.gameObject.SetActive(true);

        animInProgress = false;
        Time.timeScale = 1;
	}

	public void Clicked()
	{
        StartFadingOut();
    }

    void Update()
    {
        if (!animInProgress)
        {
            return;
        }
        // If there is exactly one touch on the screen
        if (Input.touchCount == 1)
        {
            if (Input.GetTouch(0).phase == TouchPhase.Ended)
            {
                // A finished single touch while the sequence runs sets the global time scale to 20
                // to hurry it; AnimFinished sets it back to 1.
                Time.timeScale = 20;
            }
        }
    }

    public void StartFadingOut()
    {
        CleanPilot();


        StartCoroutine(bgCanvas.GetComponent<CanvasGroupFader>().StartFade(0, 1, 1 / tFade, 0));
        StartCoroutine(dataCanvas.GetComponent<CanvasGroupFader>().StartFade(0, 1, 1 / tFade, 0, FadedOut));

        LeanTween.scale(fullCard.gameObject, Vector3.one * realPieceScale, tFade);
    }

    public void FadedOut()
    {
        if (closeCallback != null)
        {
            closeCallback();
        }
    }


}
