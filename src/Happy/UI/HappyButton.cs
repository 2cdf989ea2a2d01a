using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Happy.UI {
	/// <summary>
	/// The studio's button: a Button that also reports its clicks and presses as events (OnButtonClicked,
	/// OnButtonDown, OnClickExtension with the button itself), and can be held highlighted by the game (Highlight,
	/// Unhighlight), which its animation shows as the Highlighted state until it is disabled or pressed.
	/// </summary>
	public class HappyButton : Button, IHappyUIBase {
		#region fields
		[SerializeField]
		private string _uniqueIdentifier;

		[SerializeField]
		private string _id;

		[SerializeField]
		private HappyButtonEvent _onClickExtension = new HappyButtonEvent();

		private string _animationSelectedState;
		#endregion

		#region events
		[Serializable]
		public class HappyButtonEvent : UnityEvent<HappyButton> {}

		public event Action OnButtonClicked = () => { };
		public event Action OnButtonDown = () => { };
		#endregion

		protected HappyButton() {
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

		/// <summary>
		/// The button's id in its group (HappyToggleGroup, HappyHorizontalScrollSnap).
		/// </summary>
		public string Id {
			get {
				return this._id;
			}
		}

		public UnityEvent<HappyButton> OnClickExtension {
			get {
				return this._onClickExtension;
			}
		}

		public bool IsHighlighted { get; private set; }

		/// <summary>
		/// Draws attention to the button: the Animator's "Attention" bool.
		/// </summary>
		public bool Attention {
			set {
				this.SetAnimatorBool("Attention", value);
			}
		}

		/// <summary>
		/// The animation trigger of the state the button shows now (animationTriggers: Normal, Highlighted, Pressed
		/// or Disabled).
		/// </summary>
		public string GetAnimationSelectedState {
			get {
				return this._animationSelectedState ?? this.animationTriggers.normalTrigger;
			}
		}
		#endregion

		#region public
		public bool GetAnimationSelectedStateIsDisabled() {
			return this.GetAnimationSelectedState == this.animationTriggers.disabledTrigger;
		}

		public void Highlight(bool instant) {
			this.IsHighlighted = true;
			this.DoStateTransition(this.currentSelectionState, instant);
		}

		public void Unhighlight() {
			this.IsHighlighted = false;
			this.DoStateTransition(this.currentSelectionState, false);
		}

		public void SetButtonState(bool enabled) {
			this.interactable = enabled;
		}

		public void EnableButton() {
			this.SetButtonState(true);
		}

		public void DisableButton() {
			this.SetButtonState(false);
		}

		public override void OnPointerClick(PointerEventData eventData) {
			if(eventData.button != PointerEventData.InputButton.Left || !this.IsActive() || !this.IsInteractable()) {
				return;
			}
			base.OnPointerClick(eventData);
			this.OnButtonClicked();
			this._onClickExtension.Invoke(this);
		}

		public override void OnPointerDown(PointerEventData eventData) {
			base.OnPointerDown(eventData);
			if(eventData.button == PointerEventData.InputButton.Left && this.IsActive() && this.IsInteractable()) {
				this.OnButtonDown();
			}
		}
		#endregion

		#region protected
		// A highlighted button shows Highlighted where it would show Normal.
		protected override void DoStateTransition(SelectionState state, bool instant) {
			if(this.IsHighlighted && state == SelectionState.Normal) {
				state = SelectionState.Highlighted;
			}

			switch(state) {
				case SelectionState.Highlighted:
					this._animationSelectedState = this.animationTriggers.highlightedTrigger;
					break;
				case SelectionState.Pressed:
					this._animationSelectedState = this.animationTriggers.pressedTrigger;
					break;
				case SelectionState.Disabled:
					this._animationSelectedState = this.animationTriggers.disabledTrigger;
					break;
				default:
					this._animationSelectedState = this.animationTriggers.normalTrigger;
					break;
			}

			base.DoStateTransition(state, instant);
		}
		#endregion

		#region private
		private void SetAnimatorBool(string parameter, bool value) {
			Animator buttonAnimator = this.animator;
			if(buttonAnimator != null && buttonAnimator.isActiveAndEnabled) {
				buttonAnimator.SetBool(parameter, value);
			}
		}
		#endregion
	}
}
