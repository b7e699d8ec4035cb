/*
 * Passes the drag begin, move and end events this object receives on to target through
 * SendMessage, but only while drag is true; Init sets both fields.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ButtonThroughControl : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler {

	public GameObject target;
	public bool drag;

	public void Init(GameObject targetValue, bool dragable)
	{
		target = targetValue;
		drag = dragable;
	}
	
	public void OnBeginDrag(PointerEventData eventData)
	{
		if (!drag) 
		{
			return;
		}
		target.SendMessage ("OnBeginDrag",eventData);
	}

	public void OnDrag(PointerEventData eventData)
	{
		if (!drag) 
		{
			return;
		}
		target.SendMessage ("OnDrag",eventData);
	}

	public void OnEndDrag(PointerEventData eventData)
	{
		if (!drag) 
		{
			return;
		}
		target.SendMessage ("OnEndDrag",eventData);
	}
}
