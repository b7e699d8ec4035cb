/*
 * Shows a celebration card over the screen and closes it on a click. Show starts the card at the
 * source piece's scale and grows it to pieceScale, while the background and then the data fade in.
 * After that, root slides to its shown spot and the fullscreen button appears. Clicked hides the
 * button, fades both canvases out together and shrinks the card back. It calls the close callback
 * once the data fade ends.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class Celebration : MonoBehaviour
{
    public FullCardPiece fullCard;
    public GameObject root;
    public Transform transformHidden;
    public Transform transformShown;
    public Text lblTitle;
    public Text lblInfo;
    public GameObject fullscreenButton;
    public CanvasGroupFader bgCanvas;
    public CanvasGroupFader dataCanvas;
    public float pieceScale = 0.8f;

    GameObject _card;
    Action _closeCallback;
    /// <summary>
    /// The x scale of the source piece, used to shrink the card back; the scale is taken as
    /// uniform.
    /// </summary>
    float _realScale;
    const float tFade = 0.15f;

    public void Init(PieceCelebrationData aCelebration, GameObject piece, Action aCloseCallback = null)
    {
        fullCard.Init(aCelebration.ptp);
        // BETTER shows the old value against the new one, damage for arms and armor otherwise.
        // Other types show the titan's name, or nothing without a titan.
        lblInfo.text = aCelebration.celebrationType == PieceCelebrationType.BETTER ? LocalizationManager.Instance.GetText("tid_celebration_piece_better_info", aCelebration.oldValue, aCelebration.ptp.titanPart.partType == TitanPartType.ARM ? aCelebration.ptp.damage : aCelebration.ptp.armor)
            : aCelebration.titan != null ? aCelebration.titan.titanData.name : string.Empty;
        Show(fullCard.gameObject, piece, "tid_celebration_piece_" + aCelebration.celebrationType.ToString().ToLower(), aCloseCallback);
    }

    protected void Show(GameObject card, GameObject piece, string title, Action aCloseCallback)
    {
        _card = card;
        _closeCallback = aCloseCallback;
        lblTitle.text = LocalizationManager.Instance.GetText(title);
        root.transform.localPosition = transformHidden.localPosition;
        fullscreenButton.SetActive(false);
        bgCanvas.canvasGroup.alpha = 0;
        dataCanvas.canvasGroup.alpha = 0;
        _realScale = piece.transform.localScale.x;
        card.transform.localScale = piece.transform.localScale;
        LeanTween.scale(card, Vector3.one * pieceScale, tFade);
        StartCoroutine(bgCanvas.StartFade(1, 0, 1 / tFade, 0, () => StartCoroutine(dataCanvas.StartFade(1, 0, 1 / tFade, 0, () =>
            LeanTween.moveLocal(root, transformShown.localPosition, 0.5f).setOnComplete(() => fullscreenButton.SetActive(true))))));
    }

    public void Clicked()
    {
        fullscreenButton.SetActive(false);
        StartCoroutine(bgCanvas.StartFade(0, 1, 1 / tFade));
        StartCoroutine(dataCanvas.StartFade(0, 1, 1 / tFade, 0, () => { if (_closeCallback != null) _closeCallback(); }));
        LeanTween.scale(_card, Vector3.one * _realScale, tFade);
    }
}
