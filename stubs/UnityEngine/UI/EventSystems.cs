// Stand-in for UnityEngine.EventSystems: the event system, pointer event data, the handler interfaces and UIBehaviour.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public class UIBehaviour : MonoBehaviour
	{
		protected virtual void Awake() { }
		protected virtual void OnEnable() { }
		protected virtual void Start() { }
		protected virtual void OnDisable() { }
		protected virtual void OnDestroy() { }
		public virtual bool IsActive() => isActiveAndEnabled;
	}

	public class EventSystem : UIBehaviour
	{
		/// <summary>
		/// Unity gives null when no EventSystem is enabled, instead of making one.
		/// </summary>
		static EventSystem current_;
		// A scene built without one gets one on first use, as every Unity UI scene has one.
		public static EventSystem current { get { if (current_ == null) current_ = new GameObject("EventSystem").AddComponent<EventSystem>(); return current_; } set => current_ = value; }
		/// <summary>
		/// This is set only when none is current and is never cleared; Unity drops a disabled or
		/// destroyed system from current.
		/// </summary>
		protected override void OnEnable() { if (current_ == null) current_ = this; }
		public GameObject currentSelectedGameObject { get; private set; }
		public void SetSelectedGameObject(GameObject selected) => currentSelectedGameObject = selected;
		// Nothing is drawn, so no pointer is ever over a UI object and raycasts hit nothing.
		public bool IsPointerOverGameObject(int pointerId) => false;
		public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults) => raycastResults.Clear();
	}

	public struct RaycastResult
	{
		public GameObject gameObject;
	}

	public class BaseEventData
	{
		public BaseEventData(EventSystem eventSystem) { }
	}

	public class PointerEventData : BaseEventData
	{
		public Vector2 position, delta;
		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
	}

	public interface IEventSystemHandler { }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
	public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
	public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
	public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
	public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
	public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
	public interface ICancelHandler : IEventSystemHandler { void OnCancel(BaseEventData eventData); }
}
