// Stand-in for Unity's UI, events and event system (not Unity's code): UnityEngine.UI, .Events, .EventSystems.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

	public class UnityEvent
	{
		readonly List<UnityAction> calls = new List<UnityAction>();
		public void AddListener(UnityAction call) => calls.Add(call);
		public void RemoveAllListeners() => calls.Clear();
		/// <summary>
		/// Only listeners added in code run here; Unity's UnityEvent also runs listeners set up in
		/// the Inspector, which this stub cannot hold.
		/// </summary>
		public void Invoke() { foreach (var c in calls.ToArray()) c(); }
	}
	public class UnityEvent<T0>
	{
		readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
		public void AddListener(UnityAction<T0> call) => calls.Add(call);
		public void RemoveAllListeners() => calls.Clear();
		public void Invoke(T0 arg0) { foreach (var c in calls.ToArray()) c(arg0); }
	}
}

namespace UnityEngine.EventSystems
{
	public class UIBehaviour : MonoBehaviour { }
	public class EventSystem : UIBehaviour { }

	public class BaseEventData
	{
		public BaseEventData(EventSystem eventSystem) { }
	}
	public class PointerEventData : BaseEventData
	{
		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
	}

	public enum EventTriggerType { PointerEnter, PointerExit, PointerDown, PointerUp, PointerClick, Drag, Scroll, InitializePotentialDrag, BeginDrag, EndDrag }

	public class EventTrigger : MonoBehaviour
	{
		public List<Entry> triggers = new List<Entry>();
		public class TriggerEvent : UnityEvent<BaseEventData> { }
		public class Entry
		{
			public EventTriggerType eventID;
			public TriggerEvent callback = new TriggerEvent();
		}
		// The player's pointer: runs the entries of one event type.
		public void Raise(EventTriggerType id, BaseEventData data)
		{
			foreach (var e in triggers.ToArray()) if (e.eventID == id) e.callback.Invoke(data);
		}
	}
}

namespace UnityEngine.UI
{
	public class Graphic : UIBehaviour
	{
		public Color color = Color.white;
	}
	public class Text : Graphic { public string text = ""; }
	public class Image : Graphic { public Sprite sprite; }

	public class Selectable : UIBehaviour { public bool interactable = true; }
	public class Button : Selectable
	{
		public ButtonClickedEvent onClick = new ButtonClickedEvent();
		public class ButtonClickedEvent : UnityEvent { }
	}

	public class Slider : Selectable
	{
		float v;
		public float minValue, maxValue = 1;
		public SliderEvent onValueChanged = new SliderEvent();
		public class SliderEvent : UnityEvent<float> { }
		public float value
		{
			get => v;
			set
			{
				// Unity's Slider also rounds to whole numbers when wholeNumbers is set; this stub
				// has no such option and keeps any value within range.
				var n = Mathf.Clamp(value, minValue, maxValue);
				if (n == v) return;
				v = n;
				onValueChanged.Invoke(n);
			}
		}
		public float normalizedValue
		{
			get => maxValue == minValue ? 0 : (v - minValue) / (maxValue - minValue);
			set => this.value = Mathf.Lerp(minValue, maxValue, value);
		}
	}

	// No layout: the normalized positions are kept as set; drags are accepted and do nothing.
	public class ScrollRect : UIBehaviour
	{
		public RectTransform content;
		public Vector2 normalizedPosition;
		public float horizontalNormalizedPosition { get => normalizedPosition.x; set => normalizedPosition.x = value; }
		public void OnInitializePotentialDrag(PointerEventData eventData) { }
		public void OnBeginDrag(PointerEventData eventData) { }
		public void OnDrag(PointerEventData eventData) { }
		public void OnEndDrag(PointerEventData eventData) { }
		public void OnScroll(PointerEventData eventData) { }
	}
}
