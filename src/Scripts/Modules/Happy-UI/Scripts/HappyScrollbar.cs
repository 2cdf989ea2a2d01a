/*
 * Extends Unity's Scrollbar with an identifier and an OnScrollBeginDrag event, and replaces the
 * drag mapping with its own. The event fires at the start of a drag and on every value change,
 * through the listener added in Start. OnInitializePotentialDrag caches the handle's parent
 * RectTransform as ContainerRect, OnBeginDrag records where on the handle the pointer grabbed it,
 * and OnDrag turns both into a value; without a ContainerRect, drags do nothing.
 */
using UnityEngine;
using System;

using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Happy.UI {
	public class HappyScrollbar : Scrollbar, IHappyUIBase {
		#region fields
		[SerializeField]
		private string _uniqueIdentifier;
		private RectTransform ContainerRect;
		public Scrollbar mainScrollbar;
		private Vector2 Offset = Vector2.zero;
		/// <summary>
		/// Starts as an empty delegate so it can be invoked without a null check when nobody has
		/// subscribed.
		/// </summary>
		private Action scrollBeginDragHandlers = delegate {};

		#endregion

		[FractionEvent]
		public event Action OnScrollBeginDrag {
			add {
					scrollBeginDragHandlers += value;
				}
				remove {
					scrollBeginDragHandlers -= value;
				}
		}

		#region properties
		public string UniqueIdentifier {
			get {
				return this._uniqueIdentifier;
			}
			set {
				this._uniqueIdentifier = value;
			}
		}
		#endregion


		#region public
		public void Start() {
			mainScrollbar = gameObject.GetComponent<Scrollbar>();
			mainScrollbar.onValueChanged.AddListener((a) => {
				this.ValueChangeCheck();
			});
		}

		public void ValueChangeCheck() {
			// onValueChanged also fires when value is set from code, so subscribers hear those
			// changes too.
			this.scrollBeginDragHandlers();
		}

		public override void OnBeginDrag(PointerEventData eventData) {
			base.OnBeginDrag(eventData);

			if (!MayDrag(eventData)) {
				return;
			}

			if(ContainerRect == null) {
				return;
			}

			Offset = Vector2.zero;
			Vector2 localMousePos;
			if(RectTransformUtility.RectangleContainsScreenPoint(handleRect, eventData.position, eventData.enterEventCamera) && RectTransformUtility.ScreenPointToLocalPointInRectangle(handleRect, eventData.position, eventData.pressEventCamera, out localMousePos)) {
				// The grab offset keeps the handle from jumping to centre under the pointer; a
				// press outside the handle leaves it zero.
				Offset = localMousePos - handleRect.rect.center;
			}

			this.scrollBeginDragHandlers();
		}

		public override void OnDrag(PointerEventData eventData) {
			if (!MayDrag(eventData)) {
				return;
			}

			if(ContainerRect != null) {
				UpdateDrag(eventData);
			}
		}

		public override void OnInitializePotentialDrag(UnityEngine.EventSystems.PointerEventData eventData) {
			base.OnInitializePotentialDrag(eventData);
			if(this.handleRect != null) {
				// Takes the handle's parent as the area the handle travels in.
				this.ContainerRect = this.handleRect.transform.parent.GetComponent<RectTransform>();
			}

			Vector2 localCursor;
			if(!RectTransformUtility.ScreenPointToLocalPointInRectangle(ContainerRect, eventData.position, eventData.pressEventCamera, out localCursor)) {
				return;
			}
		}

		#endregion

		#region private

		private void UpdateDrag(PointerEventData eventData) {
			if (eventData.button != PointerEventData.InputButton.Left) {
            	return;
			}

			if(ContainerRect == null) {
				return;
			}

			Vector2 localCursor;
			if(!RectTransformUtility.ScreenPointToLocalPointInRectangle(ContainerRect, eventData.position, eventData.pressEventCamera, out localCursor))
				return;

			// Pointer position minus the grab offset, measured from the container's corner, gives
			// where the handle centre should sit.
			var mouseOffset = localCursor - Offset - ContainerRect.rect.position;
			var handleCenterRelativeToScrollbar = mouseOffset - (handleRect.rect.size - handleRect.sizeDelta) * 0.5f;

			var height = ContainerRect.rect.height;
			// Travel distance is the container height times the part not covered by the handle:
			// height 400 with size 0.25 gives 300. A handle filling the container gives 0, and the
			// early return avoids dividing by it.
			var offset = height * (1f - size);

			if (offset <= 0)
			{
				return;
			}
			// Only the y axis is used. Example: y 275 with travel 300 gives (275 - 125) / 300 =
			// 0.5.
			this.value = (handleCenterRelativeToScrollbar.y-125f) / (offset);

		}

		private bool MayDrag(PointerEventData eventData) {
			return IsActive() && IsInteractable() && eventData.button == PointerEventData.InputButton.Left;
		}
		#endregion
	}
}
