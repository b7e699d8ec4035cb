// Stand-in for UnityEngine.UI's Selectable, Button, Toggle, ToggleGroup, Slider, InputField and ScrollRect: state, events and clicks.
// A click is delivered as in Unity through IPointerClickHandler.OnPointerClick (Button runs onClick, Toggle flips isOn).
// Typing: set InputField.text (fires onValueChanged); ending the edit is InputField.DeactivateInputField(), which fires onEndEdit.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public struct ColorBlock
	{
		public Color normalColor, highlightedColor, disabledColor;
	}

	public struct SpriteState
	{
		public Sprite highlightedSprite, pressedSprite, disabledSprite;
	}

	public class Selectable : UIBehaviour
	{
		public bool interactable = true;
		public ColorBlock colors = new ColorBlock { normalColor = Color.white, highlightedColor = new Color(0.96f, 0.96f, 0.96f, 1), disabledColor = new Color(0.78f, 0.78f, 0.78f, 0.5f) };
		public SpriteState spriteState;
		public void Select() => EventSystem.current.SetSelectedGameObject(gameObject);

		// As in Unity: interactable itself, inside no CanvasGroup that turns interaction off.
		public bool IsInteractable()
		{
			if (!interactable) return false;
			for (Transform t = transform; t != null; t = t.parent)
			{
				var g = t.GetComponent<CanvasGroup>();
				if (g != null && g.enabled) { if (!g.interactable) return false; if (g.ignoreParentGroups) break; }
			}
			return true;
		}
	}

	public class Button : Selectable, IPointerClickHandler
	{
		public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick = new ButtonClickedEvent();
		public void OnPointerClick(PointerEventData eventData) { if (IsActive() && IsInteractable()) onClick.Invoke(); }
	}

	public class Toggle : Selectable, IPointerClickHandler
	{
		public class ToggleEvent : UnityEvent<bool> { }
		public ToggleEvent onValueChanged = new ToggleEvent();
		public ToggleGroup group;
		bool on;
		public bool isOn
		{
			get => on;
			set
			{
				// In a group that allows no switch off, the one toggle on stays on; one turned on turns the others off.
				if (!value && group != null && !group.allowSwitchOff && !group.OthersOn(this)) return;
				if (on == value) return;
				on = value;
				if (value && group != null) group.NotifyToggleOn(this);
				onValueChanged.Invoke(value);
			}
		}
		public void OnPointerClick(PointerEventData eventData) { if (IsActive() && IsInteractable()) isOn = !isOn; }
	}

	public class ToggleGroup : UIBehaviour
	{
		public bool allowSwitchOff;
		System.Collections.Generic.IEnumerable<Toggle> Toggles => System.Linq.Enumerable.Where(FindObjectsOfType<Toggle>(), t => t.group == this);
		public bool OthersOn(Toggle toggle) => System.Linq.Enumerable.Any(Toggles, t => t != toggle && t.isOn);
		public void NotifyToggleOn(Toggle toggle)
		{
			foreach (var t in System.Linq.Enumerable.ToList(Toggles)) if (t != toggle) t.isOn = false; // the toggle turned on is on already: each other may go off
		}
	}

	public class Slider : Selectable, IPointerDownHandler
	{
		public class SliderEvent : UnityEvent<float> { }
		public SliderEvent onValueChanged = new SliderEvent();
		float min, max = 1, v;
		public float minValue { get => min; set { min = value; this.value = v; } }
		public float maxValue { get => max; set { max = value; this.value = v; } }
		public float value { get => v; set { float c = Mathf.Clamp(value, min, max); if (c == v) return; v = c; onValueChanged.Invoke(c); } }
		public float normalizedValue { get => max == min ? 0 : (v - min) / (max - min); set => this.value = min + (max - min) * value; }
		// A press on the track moves the handle there, as Unity's does (left to right across the slider's rect).
		public void OnPointerDown(PointerEventData eventData)
		{
			if (IsActive() && IsInteractable() && transform is RectTransform r && r.rect.width > 0) normalizedValue = Mathf.Clamp01(0.5f + (eventData.position.x - r.position.x) / r.rect.width);
		}
	}

	public class InputField : Selectable
	{
		public class SubmitEvent : UnityEvent<string> { }
		public class OnChangeEvent : UnityEvent<string> { }
		public SubmitEvent onEndEdit = new SubmitEvent();
		public OnChangeEvent onValueChanged = new OnChangeEvent();
		public int characterLimit;
		string t = "";
		public string text
		{
			get => t;
			set
			{
				value = value ?? "";
				if (characterLimit > 0 && value.Length > characterLimit) value = value.Substring(0, characterLimit);
				if (value == t) return;
				t = value;
				onValueChanged.Invoke(t);
			}
		}
		public void DeactivateInputField() => onEndEdit.Invoke(t);
	}

	public class ScrollRect : UIBehaviour
	{
		public class ScrollRectEvent : UnityEvent<Vector2> { }
		public ScrollRectEvent onValueChanged = new ScrollRectEvent();
		public RectTransform content, viewport;
		public Vector2 velocity, normalizedPosition;
		public float horizontalNormalizedPosition { get => normalizedPosition.x; set { normalizedPosition.x = value; onValueChanged.Invoke(normalizedPosition); } }
		public float verticalNormalizedPosition { get => normalizedPosition.y; set { normalizedPosition.y = value; onValueChanged.Invoke(normalizedPosition); } }
	}
}
