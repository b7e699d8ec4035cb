/*
 * Shows a popup over a world target that lets the player pick a ranged or melee attack on grid
 * cell (targetX, targetZ). Each button plays a click and sets both tap-suppression flags so the
 * same tap is not handled again by the grid or drag code. It then runs the matching callback and
 * scales the popup to zero, after which onComplete deactivates it. LateUpdate keeps the popup on
 * the target's screen position each frame and closes it on a single-touch release, unless
 * ommitNextClick skips that check for one frame.
 */
using UnityEngine;

public class UIChooseAttackTypeControl : MonoBehaviour {

    public Transform target;
    public int targetX;
    public int targetZ;

    public delegate void CallBack(int x, int z);

    public CallBack rangeAttackSlecetdCallback;
    public CallBack meleeAttackSlecetdCallback;

    /// <summary>
    /// When set, the next LateUpdate clears it and skips the touch-release close check for that one
    /// frame.
    /// </summary>
    public bool ommitNextClick;

    /// <summary>
    /// Set by each Awake; OnDestroy clears it only if it still points at this object, so a newer
    /// instance keeps its reference.
    /// </summary>
    public static UIChooseAttackTypeControl instance;

    RectTransform _myTransform;

    void OnDestroy() {
        rangeAttackSlecetdCallback = null;
        meleeAttackSlecetdCallback = null;
        target = null;
        _myTransform = null;
        if (instance == this) {
            instance = null;
        }
    }

    void Awake() {
        instance = this;
        _myTransform = GetComponent<RectTransform>();
    }

    public void OnClickRange() {
        SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
        GlobalVariables.IGNORE_NEXT_TAP_ON_GRID = true;
        DragControl.OMMIT_NEXT_TAP = true;
        StartCoroutine(waitToUnblockDragControl());
        // The callback is invoked without a null check, so it must be assigned before the button
        // can be clicked.
        rangeAttackSlecetdCallback(targetX, targetZ);
        if (target != null) {
            // Only the ranged choice messages the target, sending the range-attack notice before
            // OnMouseUp.
            target.SendMessage("OnMouseUpWillBeRangeAttack");
            target.SendMessage("OnMouseUp");
        }
        iTween.ScaleTo(gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.5f, "easetype", iTween.EaseType.easeOutExpo, "ignoretimescale", true, "oncomplete", "onComplete"));
      
    }

    public void OnClickMelee() {
        SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
        GlobalVariables.IGNORE_NEXT_TAP_ON_GRID = true;
        DragControl.OMMIT_NEXT_TAP = true;
        StartCoroutine(waitToUnblockDragControl());
        meleeAttackSlecetdCallback(targetX, targetZ);
        iTween.ScaleTo(gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.5f, "easetype", iTween.EaseType.easeOutExpo, "ignoretimescale", true, "oncomplete", "onComplete"));
        
    }

    System.Collections.IEnumerator waitToUnblockDragControl() {
        // Waits in real time, so the 0.1 s passes even when Time.timeScale is zero; only the drag
        // flag is cleared here, the grid flag is not touched.
        yield return StartCoroutine(Tools.WaitForRealSeconds(0.1f));
        DragControl.OMMIT_NEXT_TAP = false;
    }

    void onComplete() {
        gameObject.SetActive(false);
    }

    public void updatePosition() {
        _myTransform.anchoredPosition3D = Tools.GetScreenPositionFromWorldPosition(target.position, 0f);
    }

    void LateUpdate() {
        // A destroyed target closes the popup at once, without the scale-out tween.
        if (target == null) {
            onComplete();
            return;
        }
        updatePosition();
        if (ommitNextClick) {
            ommitNextClick = false;
            return;
        }
        if (Input.touchCount == 1) {
            if (Input.GetTouch(0).phase == TouchPhase.Ended) {
                iTween.ScaleTo(gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.5f, "easetype", iTween.EaseType.easeOutExpo, "ignoretimescale", true, "oncomplete", "onComplete"));                
            }
        }
    }
}
