/*
 * Base for horizontal snapping helpers on draggable UI. It forwards Unity's begin- and end-drag
 * events to overridable hooks and calls an optional begin-drag callback after the hook. Its Update
 * routes through UpdateInternal, so subclasses override that instead. Subclasses supply Init and
 * MoveTo, and they invoke the stored snap-end callback themselves.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System;

public abstract class BaseRectSnap : UIBehaviour, IBeginDragHandler, IEndDragHandler
{
    public abstract void Init();
    public abstract void MoveTo(GameObject go);

    protected Action OnBeginDragCallback;
    protected Action<GameObject> OnSnapEndCallback;


    public void SetOnBeginDragCallback(Action onBeginDrag)
    {
        OnBeginDragCallback = onBeginDrag;
    }

    public void SetOnSnapEndCallback(Action<GameObject> onSnapEnd)
    {
        OnSnapEndCallback = onSnapEnd;
    }
    

    protected virtual void OnBeginDragInternal()
	{
		
	}
	
	protected virtual void OnEndDragInternal()
	{

	}

    void Update()
    {
        UpdateInternal();
    }

    protected virtual void UpdateInternal()
    {
    }


    public void OnBeginDrag(PointerEventData eventData)
    {
        OnBeginDragInternal();
        
        // The callback is optional, and it runs after the subclass hook has already reset its own
        // state.
        if(OnBeginDragCallback != null)
        {
            OnBeginDragCallback();
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {

        OnEndDragInternal();
    }

    public virtual void MoveImmediate()
    {}

    public virtual void Reset()
    {}
}
