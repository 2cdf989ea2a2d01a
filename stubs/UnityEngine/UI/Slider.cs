// Stand-in for Unity (UnityEngine.UI): Slider and Scrollbar, values in their range with onValueChanged. Pointer input
// moves them along their own rect (the stand-in's screen points are world points in the canvas plane): a slider
// takes the value under the finger, a scrollbar's handle follows the drag.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Slider : Selectable, IDragHandler, IInitializePotentialDragHandler
	{
		public enum Direction { LeftToRight = 0, RightToLeft = 1, BottomToTop = 2, TopToBottom = 3 }

		[Serializable]
		public class SliderEvent : UnityEvent<float> { }

		[SerializeField] Direction m_Direction = Direction.LeftToRight;
		[SerializeField] float m_MinValue;
		[SerializeField] float m_MaxValue = 1f;
		[SerializeField] protected float m_Value;
		[SerializeField] SliderEvent m_OnValueChanged = new SliderEvent();

		protected Slider() { }

		public Direction direction { get { return m_Direction; } set { m_Direction = value; } }
		public float minValue { get { return m_MinValue; } set { m_MinValue = value; Set(m_Value, true); } }
		public float maxValue { get { return m_MaxValue; } set { m_MaxValue = value; Set(m_Value, true); } }
		public virtual float value
		{
			get { return m_Value; }
			set { Set(value, true); }
		}
		public float normalizedValue
		{
			get { return m_MaxValue == m_MinValue ? 0f : Mathf.Clamp01((value - m_MinValue) / (m_MaxValue - m_MinValue)); }
			set { this.value = Mathf.Lerp(m_MinValue, m_MaxValue, value); }
		}
		public SliderEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

		protected virtual void Set(float input, bool sendCallback)
		{
			// This stub has no wholeNumbers option, so the value is never rounded, unlike Unity's
			// slider when that option is on.
			float v = Mathf.Clamp(input, m_MinValue, m_MaxValue);
			if (m_Value == v) return;
			m_Value = v;
			if (sendCallback) m_OnValueChanged.Invoke(v);
		}

		bool MayDrag(PointerEventData eventData) { return IsActive() && IsInteractable() && eventData.button == PointerEventData.InputButton.Left; }

		void UpdateDrag(PointerEventData eventData)
		{
			var rt = transform as RectTransform;
			if (rt == null) return;
			Vector2 local;
			RectTransformUtility.ScreenPointToLocalPointInRectangle(rt, eventData.position, eventData.pressEventCamera, out local);
			bool horizontal = m_Direction == Direction.LeftToRight || m_Direction == Direction.RightToLeft;
			// Unity reads the size of the fill or handle area's rect; this stub takes the slider's
			// own sizeDelta, which equals its size only when its anchors meet.
			float size = horizontal ? rt.sizeDelta.x : rt.sizeDelta.y;
			float start = horizontal ? -rt.pivot.x * size : -rt.pivot.y * size;
			float t = size > 0 ? Mathf.Clamp01(((horizontal ? local.x : local.y) - start) / size) : 0f;
			normalizedValue = m_Direction == Direction.RightToLeft || m_Direction == Direction.TopToBottom ? 1f - t : t;
		}

		public override void OnPointerDown(PointerEventData eventData)
		{
			if (!MayDrag(eventData)) return;
			base.OnPointerDown(eventData);
			UpdateDrag(eventData);
		}

		public virtual void OnDrag(PointerEventData eventData) { if (MayDrag(eventData)) UpdateDrag(eventData); }
		public virtual void OnInitializePotentialDrag(PointerEventData eventData) { eventData.useDragThreshold = false; }
	}

	public class Scrollbar : Selectable, IBeginDragHandler, IDragHandler, IInitializePotentialDragHandler
	{
		public enum Direction { LeftToRight = 0, RightToLeft = 1, BottomToTop = 2, TopToBottom = 3 }

		[Serializable]
		public class ScrollEvent : UnityEvent<float> { }

		[SerializeField] RectTransform m_HandleRect;
		[SerializeField] Direction m_Direction = Direction.LeftToRight;
		[SerializeField] float m_Value;
		[SerializeField] float m_Size = 0.2f;
		[SerializeField] ScrollEvent m_OnValueChanged = new ScrollEvent();

		protected Scrollbar() { }

		public RectTransform handleRect { get { return m_HandleRect; } set { m_HandleRect = value; } }
		public Direction direction { get { return m_Direction; } set { m_Direction = value; } }
		public float value
		{
			get { return m_Value; }
			set
			{
				float v = Mathf.Clamp01(value);
				if (m_Value == v) return;
				m_Value = v;
				m_OnValueChanged.Invoke(v);
			}
		}
		public float size { get { return m_Size; } set { m_Size = Mathf.Clamp01(value); } }
		public ScrollEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

		bool MayDrag(PointerEventData eventData) { return IsActive() && IsInteractable() && eventData.button == PointerEventData.InputButton.Left; }

		public virtual void OnBeginDrag(PointerEventData eventData) { }

		// The handle moves with the finger along the handle's container (its parent, else the scrollbar).
		public virtual void OnDrag(PointerEventData eventData)
		{
			if (!MayDrag(eventData)) return;
			var container = (m_HandleRect != null ? m_HandleRect.parent : transform) as RectTransform;
			if (container == null) return;
			bool horizontal = m_Direction == Direction.LeftToRight || m_Direction == Direction.RightToLeft;
			float room = (horizontal ? container.sizeDelta.x : container.sizeDelta.y) * (1f - m_Size);
			if (room <= 0f) return;
			// Unity places the handle by the pointer's position in the container; in this stub the
			// value moves by the drag delta alone.
			float step = (horizontal ? eventData.delta.x : eventData.delta.y) / room;
			value = m_Value + (m_Direction == Direction.RightToLeft || m_Direction == Direction.TopToBottom ? -step : step);
		}

		public virtual void OnInitializePotentialDrag(PointerEventData eventData) { eventData.useDragThreshold = false; }
	}
}
