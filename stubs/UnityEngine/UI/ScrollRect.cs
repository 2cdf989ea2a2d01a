// Stand-in for Unity (UnityEngine.UI): ScrollRect. Its content moves by the drag (on the axes allowed, kept in its
// range: no elasticity, no inertia); the normalized position is the content's place in that range (content size less
// viewport size, by their sizeDelta), 0 at the left and at the bottom, as in Unity.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
	{
		[Serializable]
		public class ScrollRectEvent : UnityEvent<Vector2> { }

		[SerializeField] RectTransform m_Content;
		[SerializeField] RectTransform m_Viewport;
		[SerializeField] bool m_Horizontal = true;
		[SerializeField] bool m_Vertical = true;
		[SerializeField] ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

		protected ScrollRect() { }

		public RectTransform content { get { return m_Content; } set { m_Content = value; } }
		public RectTransform viewport { get { return m_Viewport; } set { m_Viewport = value; } }
		public bool horizontal { get { return m_Horizontal; } set { m_Horizontal = value; } }
		public ScrollRectEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

		Vector2 Range()
		{
			RectTransform view = m_Viewport != null ? m_Viewport : transform as RectTransform;
			Vector2 v = view != null ? view.sizeDelta : Vector2.zero;
			return m_Content == null ? Vector2.zero : new Vector2(Mathf.Max(0f, m_Content.sizeDelta.x - v.x), Mathf.Max(0f, m_Content.sizeDelta.y - v.y));
		}

		// The content at x = 0 shows its left end, at y = 0 its top end; it moves left and up to show the rest.
		public float horizontalNormalizedPosition
		{
			get { float r = Range().x; return r > 0f ? Mathf.Clamp01(-m_Content.anchoredPosition.x / r) : 0f; }
			set { SetPosition(new Vector2(-Mathf.Clamp01(value) * Range().x, m_Content != null ? m_Content.anchoredPosition.y : 0f)); }
		}

		public float verticalNormalizedPosition
		{
			get { float r = Range().y; return r > 0f ? Mathf.Clamp01(1f - m_Content.anchoredPosition.y / r) : 1f; }
			set { SetPosition(new Vector2(m_Content != null ? m_Content.anchoredPosition.x : 0f, (1f - Mathf.Clamp01(value)) * Range().y)); }
		}

		public Vector2 normalizedPosition
		{
			get { return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); }
			set { horizontalNormalizedPosition = value.x; verticalNormalizedPosition = value.y; }
		}

		void SetPosition(Vector2 p)
		{
			if (m_Content == null) return;
			Vector2 r = Range();
			p = new Vector2(Mathf.Clamp(p.x, -r.x, 0f), Mathf.Clamp(p.y, 0f, r.y));
			if (p == m_Content.anchoredPosition) return;
			m_Content.anchoredPosition = p;
			m_OnValueChanged.Invoke(normalizedPosition);
		}

		bool MayDrag(PointerEventData eventData) { return IsActive() && eventData.button == PointerEventData.InputButton.Left; }

		public virtual void OnBeginDrag(PointerEventData eventData) { }

		public virtual void OnDrag(PointerEventData eventData)
		{
			if (!MayDrag(eventData) || m_Content == null) return;
			Vector2 p = m_Content.anchoredPosition;
			SetPosition(new Vector2(m_Horizontal ? p.x + eventData.delta.x : p.x, m_Vertical ? p.y + eventData.delta.y : p.y));
		}

		public virtual void OnEndDrag(PointerEventData eventData) { }
	}
}
