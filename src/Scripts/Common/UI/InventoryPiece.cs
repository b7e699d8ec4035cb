/*
 * A draggable inventory card that holds one PlayerTitanPart and reports presses and drag ends to
 * an ISliderReceiver. OwnStart caches the render canvas that drag coordinates are converted with,
 * and Init assigns the part and shows or hides the card. While dragging, the card follows the
 * pointer in canvas space. On release, the controller decides whether the card snaps straight to
 * initialPos or tweens back to it. ButtonPressed is ignored while the dragging flag is set.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class InventoryPiece : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public bool interactable = true;
    public ISliderReceiver controller;
    /// <summary>
    /// The part's index in InventoryPage's slot list, or -1 for a card without a part.
    /// </summary>
    public int initIndex;
    public Image slot;
    [HideInInspector]
    public PlayerTitanPart ptp;
    public Canvas canvas;
    public RectTransform canvasRectTransform;
    private bool fromAssembler;
    public Vector3 initialPos;
    /// <summary>
    /// Set from the start of a drag until OnEndDrag, and read by ButtonPressed to ignore clicks
    /// meanwhile.
    /// </summary>
    public bool dragging;
    public bool initialaized;
    public FullCardPiece card;

    private GameObject _currentTooltip;
    private int fuseLimit = -1;

    private void OnDestroy() {
        ptp = null;
        canvas = null;
        canvasRectTransform = null;
        controller = null;
        card = null;
        CleanUpUtils.CleanUp(ref slot);
    }

    /// <summary>
    /// Records the laid-out position as the return point and caches the main menu render canvas.
    /// ScreenToCanvas reads both canvas fields.
    /// </summary>
    public void OwnStart() {
        initialPos = transform.localPosition;
        canvas = MainMenuController.Instance.renderCanvas;
        canvasRectTransform = canvas.GetComponent<RectTransform>();
    }

    /// <summary>
    /// aInitIdx and aFuseLimit default to -1. Every call hides the slot marker and clears dragging,
    /// so a card initialised mid-drag starts clean.
    /// </summary>
    public void Init(PlayerTitanPart aPtp, ISliderReceiver aController, bool aFromAssembler, int aInitIdx = -1, int aFuseLimit = -1) {
        controller = aController;
        fromAssembler = aFromAssembler;
        initIndex = aInitIdx;
        fuseLimit = aFuseLimit;

        ptp = aPtp;
        if (ptp != null) {
            card.Init(aPtp, null, false, false, 0.3f, 0f);
            gameObject.SetActive(true);
        } else gameObject.SetActive(false);

        if (slot != null) slot.gameObject.SetActive(false);
        dragging = false;
        initialaized = true;
    }

    public void SetPosition(Vector3 pos) {
        initialPos = pos;
        this.GetComponent<RectTransform>().localPosition = pos;
    }

    public void ButtonPressed() {
        if (dragging) return;
        // When the controller accepts the press, the card is put back at initialPos at once.
        if (controller.PiecePressed(this)) transform.localPosition = initialPos;
        SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
    }

    private void EnableSlot() {
        if (slot != null) slot.gameObject.SetActive(true);
    }

    private void DisableSlot() {
        if (slot != null) slot.gameObject.SetActive(false);
    }

    /// <summary>
    /// Ignores the start when there is no part, the card is not interactable or not from the
    /// assembler, or a drag is already running. The current position becomes the return point.
    /// </summary>
    public void OnBeginDrag(PointerEventData eventData) {
        if (ptp == null || !interactable || !fromAssembler || dragging) return;

        if (slot != null) EnableSlot();
        initialPos = transform.localPosition;
        dragging = true;
    }

    public void OnDrag(PointerEventData eventData) {
        if (ptp == null || !interactable || !fromAssembler) return;

        // Converts both the current and the previous pointer positions to canvas space and moves
        // the card by their difference, so it tracks the pointer on scaled or camera canvases.
        // Because of the clamping, points both beyond the same edge add no movement.
        Vector2 anchoredPos = ScreenToCanvas(eventData.position) - ScreenToCanvas(eventData.position - eventData.delta);
        transform.localPosition += new Vector3(anchoredPos.x, anchoredPos.y, 0);
        dragging = true;
    }

    public void OnEndDrag(PointerEventData eventData) {
        // Cleared before the guard, so the flag resets even for a card without a part or one that
        // is not interactable.
        dragging = false;
        if (ptp == null || !interactable || !fromAssembler) return;
        // A true result places the card straight at initialPos. Otherwise the card tweens back,
        // and the slot marker is hidden when the tween ends.
        if (controller.EndPieceDrag(this)) transform.localPosition = initialPos;
        else ReturnToInitPosion();
    }

    /// <summary>
    /// Reactivates the card and tweens it to initialPos over 0.1 s. The slot marker is hidden only
    /// when the tween completes.
    /// </summary>
    public void ReturnToInitPosion() {
        gameObject.SetActive(true);
        LeanTween.moveLocal(gameObject, initialPos, 0.1f).setOnComplete(DisableSlot);
    }

    /// <summary>
    /// Maps a screen point to the canvas's own coordinates, clamped to the canvas rectangle.
    /// </summary>
    private Vector3 ScreenToCanvas(Vector3 screenPosition) {
        Vector3 value;

        Vector2 minPos;
        Vector2 maxPos;

        Vector2 canvasSize = canvasRectTransform.sizeDelta;

        // Overlay canvases, and camera canvases without a camera, divide screen pixels by
        // scaleFactor and range from 0 to sizeDelta. With scaleFactor 2, screen (400, 300) maps to
        // (200, 150).
        if (canvas.renderMode == RenderMode.ScreenSpaceOverlay || (canvas.renderMode == RenderMode.ScreenSpaceCamera && canvas.worldCamera == null)) {
            value = screenPosition / canvas.scaleFactor;
            minPos = Vector2.zero;
            maxPos = canvasSize;
        } else {
            // Casts a ray from the camera onto the canvas plane and converts the hit to
            // canvas-local space. Here the range depends on the pivot: with pivot (0.5, 0.5) and
            // size 800x600 it runs from -400 to 400 and from -300 to 300.
            Ray ray = canvas.worldCamera.ScreenPointToRay(screenPosition);
            Plane plane = new Plane(canvasRectTransform.forward, canvasRectTransform.position);

            float dist;
            plane.Raycast(ray, out dist);

            Vector3 worldPosition = (ray.origin + ray.direction * dist);
            value = canvasRectTransform.InverseTransformPoint(worldPosition);
            minPos =  -Vector2.Scale(canvasSize, canvasRectTransform.pivot);
            maxPos = Vector2.Scale(canvasSize, Vector2.one - canvasRectTransform.pivot);
        }

        value.x = Mathf.Clamp(value.x, minPos.x, maxPos.x);
        value.y = Mathf.Clamp(value.y, minPos.y, maxPos.y);

        return value;
    }

    public void SetInteractable(bool b) {
        interactable = b;
    }

    public void CurrentPiece(InventoryPiece piece) { }
}
