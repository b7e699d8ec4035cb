/*
 * Snaps by shifting a root transform sideways until the selected item's first child sits at the
 * screen's horizontal centre. A two-state machine drives it: state 0 idles and state 1 runs Snap
 * each frame. Both states go to 1 whenever _selected is set and back to 0 once it is cleared.
 * MoveTo sets _selected, while a drag start, MoveImmediate or reaching the centre clears it. Only
 * a finished Snap passes the item to the snap-end callback.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class SimpleRectSnap : BaseRectSnap
{
    public Transform rootToMove;
    public float snapSpeed;

    private GameObject _selected;
    private SimpleStateMachine _stateMachine = new SimpleStateMachine();

    protected override void OnDestroy()
    {
        _stateMachine.Destroy();
        _stateMachine = null;
        rootToMove = null;
        _selected = null;

        OnBeginDragCallback = null;
        OnSnapEndCallback = null;
    }

    protected override void OnBeginDragInternal()
    {
        base.OnBeginDragInternal();
        _selected = null;
    }

    /// <summary>
    /// Must be called before the first Update, because the state machine has no states until then.
    /// </summary>
    public override void Init()
    {
        InitStateMachine();
    }

    private void InitStateMachine()
    {
        _stateMachine.InitState(0, new SimpleState()
        {
            StateId = 0,

            NextStateId = () =>
            {
                // Both states use the same rule, so the current state only follows whether a
                // selection exists.
                return ShouldSnap() ? 1 : 0;
            },

            OnUpdate = (float dt) =>
            {
                return;
            },
        });

        _stateMachine.InitState(1, new SimpleState()
        {
            StateId = 1,

            NextStateId = () =>
            {
                return ShouldSnap() ? 1 : 0;
            },

            OnUpdate = Snap,
        });


        _stateMachine.SetInitialState(0);
    }

    bool ShouldSnap()
    {
        return _selected != null;
    }

    public override void MoveTo(GameObject go)
    {
        _selected = go;
    }

    public override void MoveImmediate()
    {
        if (_selected == null)
        {
            return;
        }

        // Jumps in one step. The screen centre is mapped to world space on the root's rectangle,
        // and the root is shifted by the x gap. No animation plays and no snap-end callback fires.
        Vector3 worldPos = _selected.transform.GetChild(0).position;
        Vector2 viewPos = RectTransformUtility.WorldToScreenPoint(Camera.main, worldPos);
        Vector2 centerScreen = new Vector2(Screen.width * 0.5f, Screen.height * 0.5f);
    
        Vector3 posCenterScreenWorld;
        RectTransformUtility.ScreenPointToWorldPointInRectangle(rootToMove.GetComponent<RectTransform>(), 
                centerScreen, 
                Camera.main, 
                out posCenterScreenWorld);

        Vector3 positionRoot = rootToMove.transform.position;
        float offset = posCenterScreenWorld.x - worldPos.x;
        positionRoot.x += offset;

        rootToMove.transform.position = positionRoot;

        _selected = null;
    }

    public override void Reset()
    {
        Vector3 positionRoot = rootToMove.transform.position;
        // Puts the root back at world x zero and keeps its y and z.
        positionRoot.x = 0f;
        rootToMove.transform.position = positionRoot;
    }

    protected override void UpdateInternal()
    {
        _stateMachine.Update(Time.deltaTime);
    }

    private void Snap(float dt)
    {
        var view = _selected.transform.GetChild(0);
        Vector2 cP = RectTransformUtility.WorldToScreenPoint(Camera.main, view.position);
        // The distance is positive when the item is left of centre, so the root moves right.
        float dis = Screen.width * 0.5f - cP.x;

        float dir = (dis > 0) ? 1 : -1;

        Vector3 positionRoot = rootToMove.transform.position;
        // The root moves at a fixed speed in world units per second with no easing, so the item
        // can end up to one frame's step past the centre.
        positionRoot.x += dir * snapSpeed * Time.deltaTime;
        rootToMove.transform.position = positionRoot;

        cP = RectTransformUtility.WorldToScreenPoint(Camera.main, view.position);
        dis = Screen.width * 0.5f - cP.x;

        // change direction ;
        if ((dir > 0 && dis < 0) || (dir < 0 && dis > 0))
        {
            GameObject selected = _selected;
            _selected = null;

            if (OnSnapEndCallback != null)
            {
                OnSnapEndCallback(selected);
            }
        }
    }
}
