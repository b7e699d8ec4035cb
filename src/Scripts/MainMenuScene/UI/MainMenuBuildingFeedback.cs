/*
 * Enlarges a building's name group while it is pressed and bounces it back on release, cancel or
 * pointer exit. _touching remembers an ongoing press, so leaving the building and coming back
 * during that press shrinks the group and then enlarges it again.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class MainMenuBuildingFeedback : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, ICancelHandler, IPointerEnterHandler, IPointerExitHandler
{
    public GameObject BuildingNameGrp;
    public float AnimScale = 1.1f;
    public float AnimTime = 0.3f;

    private bool _touching;

    /// <summary>
    /// Resets the press state and scale on enable, because OnDisable cancels any tween and can
    /// leave the group at a partial scale.
    /// </summary>
    void OnEnable() {
        _touching = false;
        BuildingNameGrp.transform.localScale = Vector3.one;
    }

    void OnDisable() {
        LeanTween.cancel(BuildingNameGrp);
    }

    public void OnPointerEnter(PointerEventData eventData) {
        if (_touching) OnDown();
    }

    public void OnPointerExit(PointerEventData eventData) {
        if (_touching) OnUp();
    }

    public void OnPointerDown(PointerEventData eventData) {
        _touching = true;
        OnDown();
    }

    public void OnPointerUp(PointerEventData eventData) {
        _touching = false;
        OnUp();
    }

    public void OnCancel(BaseEventData eventData) {
        _touching = false;
        OnUp();
    }

    private void OnUp() {
        LeanTween.scale(BuildingNameGrp, Vector3.one, AnimTime).setEase(LeanTweenType.easeOutBounce);
    }

    private void OnDown() {
        LeanTween.scale(BuildingNameGrp, Vector3.one*AnimScale, AnimTime).setEase(LeanTweenType.easeOutBack);
    }
}
