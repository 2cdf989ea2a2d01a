using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Happy.UI {
	/// <summary>
	/// A surface for drag gestures: it reports the drags the EventSystem sends it (begin, each move with its
	/// position and delta, end) and a click that was no drag, to whoever listens (lane swipes, scroll snaps, car
	/// rotation). Disabled, it reports nothing.
	/// </summary>
	public class HappyDragPanel : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerClickHandler {
		#region events
		public event Action<PointerEventData> OnDragBegin = eventData => { };
		public event Action<PointerEventData> OnDragDelta = eventData => { };
		public event Action<PointerEventData> OnDragEnd = eventData => { };
		public event Action<PointerEventData> OnPointerClicked = eventData => { };
		#endregion

		#region handlers
		public void OnBeginDrag(PointerEventData eventData) {
			this.OnDragBegin(eventData);
		}

		public void OnDrag(PointerEventData eventData) {
			this.OnDragDelta(eventData);
		}

		public void OnEndDrag(PointerEventData eventData) {
			this.OnDragEnd(eventData);
		}

		public void OnPointerClick(PointerEventData eventData) {
			this.OnPointerClicked(eventData);
		}
		#endregion
	}
}
