/*
 * Shows a speech bubble with a pilot face and a localized line, anchored beside a titan on screen.
 * initBubble chooses the text key, sets the face, picks an arrow and offset side through
 * findInitialPosition and places the bubble; LateUpdate then follows the titan every frame. Normal
 * bubbles close on a short tap or when their titan is destroyed, while tutorial bubbles ignore
 * taps and close through a 3-second Invoke of hide. hide may advance the tutorial, depending on
 * the flags stored by initBubble.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PilotBubbleControl : MonoBehaviour
{
  public GameObject[] arrows;
  public GameObject bubble;
  public Image pilotFace;
  public Text text;
  private RectTransform _bubbleRectTransform;
  private Transform _currentTitan;
  private Vector3 _addPosition;
  private bool _show;
  public static PilotBubbleControl instance;
  /// <summary>
  /// Tutorial touch step started by this bubble; while set, hide does not advance the tutorial
  /// itself. Cleared on every hide.
  /// </summary>
  private TutorialStepTouchScreen _currentTouchStep;
  /// <summary>
  /// When true, hide never calls GoToNextStep.
  /// </summary>
  private bool _ommitGoToNextStep;
  private bool forTutorial;
  private bool forcedown;

  private void OnDestroy()
  {
    this.bubble = (GameObject) null;
    this.text = (Text) null;
    this._bubbleRectTransform = (RectTransform) null;
    this._currentTitan = (Transform) null;
    CleanUpUtils.CleanUp<GameObject>(ref this.arrows);
    CleanUpUtils.CleanUp<Image>(ref this.pilotFace);
    if (!((UnityEngine.Object) PilotBubbleControl.instance == (UnityEngine.Object) this))
      return;
    PilotBubbleControl.instance = (PilotBubbleControl) null;
  }

  private void Awake()
  {
    PilotBubbleControl.instance = this;
    this._bubbleRectTransform = this.bubble.GetComponent<RectTransform>();
  }

  public void initBubble(string pilotName, GameObject titan, bool forTutorial = false, string speachText = "", TutorialStepTouchScreen touch = null, bool ommitGoToNextTutorialStep = false, bool forcedown = false)
  {
    this.forTutorial = forTutorial;
    this.forcedown = forcedown;
    this._ommitGoToNextStep = ommitGoToNextTutorialStep;
    // Integer Random.Range excludes the upper bound, so index is 1, 2 or 3 and keys end in 01, 02
    // or 03.
    int index = UnityEngine.Random.Range(1, 4);
    string key = speachText;
    // Boss levels outside PvP override everything, including a tutorial's speachText; otherwise
    // non-tutorial bubbles get a random line such as "tid_pilots_{pilotName}_sentence_02", and
    // tutorial bubbles keep speachText.
    if (!MegaManagerBattle.instance.isPvP && GlobalVariables.ruinLevelGenerationData.isBoss)
      key = string.Format("tid_pilots_{0}_boss_sentence_0{1}", (object) pilotName, (object) index);
    else if (!forTutorial)
      key = string.Format("tid_pilots_{0}_sentence_0{1}", (object) pilotName, (object) index);
    this.bubble.SetActive(true);
    // The name "mentor" uses the dedicated mentor icon instead of a pilot photo lookup.
    this.pilotFace.sprite = !(pilotName == "mentor") ? SharedImagesManagerEx.Instance.GetPilotPhoto(pilotName) : SharedImagesManagerEx.Instance.mentorIcon.Sprite;
    this.text.text = LocalizationManager.Instance.GetText(key);
    this._currentTitan = titan.transform;
    // Must run before updatePosition because it sets _addPosition and the visible arrow.
    this.findInitialPosition(this._currentTitan);
    this.updatePosition();
    if (forTutorial && touch != null)
    {
      this._currentTouchStep = touch;
      touch.Start();
    }
    // Tutorial bubbles close themselves after 3 seconds, because LateUpdate ignores taps for them.
    if (forTutorial)
      this.Invoke("hide", 3f);
    this._show = true;
  }

  private void findInitialPosition(Transform titan)
  {
    Vector3 screenPositionFromWorldPosition = Tools.GetScreenPositionFromWorldPosition(titan.position, 0.0f);
    float num = Constants.ScreenWidth / (float) Screen.width;
    // A titan in the top 35% of the scaled height, or forcedown, puts the bubble below it (arrow
    // 1, y offset -9% of the scaled height); otherwise it sits above (arrow 0, +22%). Both cases
    // shift it right by 18% of the scaled width, e.g. 180 for a 1000-wide screen at scale 1.
    // Arrows 2 and 3 are always switched off.
    if ((double) screenPositionFromWorldPosition.y >= (double) Screen.height * (double) num - (double) Screen.height * (double) num * 0.349999994039536 || this.forcedown)
    {
      this.arrows[0].SetActive(false);
      this.arrows[1].SetActive(true);
      this.arrows[2].SetActive(false);
      this.arrows[3].SetActive(false);
      this._addPosition = new Vector3((float) Screen.width * num * 0.18f, (float) -((double) Screen.height * (double) num * 0.0900000035762787), 0.0f);
    }
    else
    {
      this.arrows[0].SetActive(true);
      this.arrows[1].SetActive(false);
      this.arrows[2].SetActive(false);
      this.arrows[3].SetActive(false);
      this._addPosition = new Vector3((float) Screen.width * num * 0.18f, (float) ((double) Screen.height * (double) num * 0.219999998807907), 0.0f);
    }
  }

  public void hide()
  {
    this.bubble.SetActive(false);
    this._show = false;
    // Advances the tutorial only if this bubble was not told to skip that, a tutorial is running
    // and no touch step was attached.
    if (!this._ommitGoToNextStep && TutorialManager.instance.active && this._currentTouchStep == null)
      TutorialManager.instance.GoToNextStep();
    this._currentTouchStep = (TutorialStepTouchScreen) null;
  }

  private void LateUpdate()
  {
    if (!this._show)
      return;
    // Only non-tutorial bubbles close when their titan is gone; tutorial bubbles keep following
    // it.
    if (!this.forTutorial && (UnityEngine.Object) this._currentTitan == (UnityEngine.Object) null)
    {
      this.hide();
    }
    else
    {
      this.updatePosition();
      // Non-tutorial bubbles close on one finger lifting after a drag of at most 22.
      if (this.forTutorial || Input.touchCount != 1 || (Input.GetTouch(0).phase != TouchPhase.Ended || (double) Mathf.Abs(CameraControl.DELTA_MOVE) > 22.0))
        return;
      this.hide();
    }
  }

  /// <summary>
  /// Screen position of the titan plus the side offset chosen in findInitialPosition.
  /// </summary>
  public void updatePosition()
  {
    this._bubbleRectTransform.anchoredPosition3D = Tools.GetScreenPositionFromWorldPosition(this._currentTitan.position, 0.0f) + this._addPosition;
  }
}
