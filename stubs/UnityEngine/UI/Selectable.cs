// Stand-in for Unity (UnityEngine.UI): Selectable, the base of the controls (interactable, also through the
// CanvasGroups above it; the pressed/highlighted/disabled state, played on the Animator as its triggers when the
// transition is Animation), and Button (a click on an active, interactable button invokes onClick).
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[Serializable]
	public class AnimationTriggers
	{
		[SerializeField] string m_NormalTrigger = "Normal";
		[SerializeField] string m_HighlightedTrigger = "Highlighted";
		[SerializeField] string m_PressedTrigger = "Pressed";
		[SerializeField] string m_DisabledTrigger = "Disabled";

		public string normalTrigger { get { return m_NormalTrigger; } set { m_NormalTrigger = value; } }
		public string highlightedTrigger { get { return m_HighlightedTrigger; } set { m_HighlightedTrigger = value; } }
		public string pressedTrigger { get { return m_PressedTrigger; } set { m_PressedTrigger = value; } }
		public string disabledTrigger { get { return m_DisabledTrigger; } set { m_DisabledTrigger = value; } }
	}

	public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
	{
		public enum Transition { None = 0, ColorTint = 1, SpriteSwap = 2, Animation = 3 }
		protected enum SelectionState { Normal = 0, Highlighted = 1, Pressed = 2, Disabled = 3 }

		[SerializeField] Transition m_Transition = Transition.ColorTint;
		[SerializeField] AnimationTriggers m_AnimationTriggers = new AnimationTriggers();
		[SerializeField] bool m_Interactable = true;
		[SerializeField] Graphic m_TargetGraphic;
		[NonSerialized] bool isPointerInside, isPointerDown, hasSelection;

		protected Selectable() { }

		public Transition transition { get { return m_Transition; } set { m_Transition = value; OnSetProperty(); } }
		public AnimationTriggers animationTriggers { get { return m_AnimationTriggers; } set { m_AnimationTriggers = value; OnSetProperty(); } }
		public Image image { get { return m_TargetGraphic as Image; } set { m_TargetGraphic = value; } }
		public Animator animator { get { return GetComponent<Animator>(); } }

		public bool interactable
		{
			get { return m_Interactable; }
			set
			{
				if (m_Interactable == value) return;
				m_Interactable = value;
				EventSystem es = EventSystem.current;
				if (!value && es != null && es.currentSelectedGameObject == gameObject) es.SetSelectedGameObject(null);
				OnSetProperty();
			}
		}

		// Its own flag, and no CanvasGroup above it (up to one that ignores its parents) with interactable off.
		public virtual bool IsInteractable()
		{
			if (!m_Interactable) return false;
			for (Transform t = transform; t != null; t = t.parent)
			{
				bool stop = false;
				foreach (CanvasGroup g in t.GetComponents<CanvasGroup>())
				{
					if (!g.enabled) continue;
					if (!g.interactable) return false;
					stop |= g.ignoreParentGroups;
				}
				if (stop) break;
			}
			return true;
		}

		protected SelectionState currentSelectionState
		{
			get
			{
				if (!IsInteractable()) return SelectionState.Disabled;
				if (IsPressed()) return SelectionState.Pressed;
				return hasSelection || isPointerInside ? SelectionState.Highlighted : SelectionState.Normal;
			}
		}

		protected bool IsPressed() { return IsActive() && isPointerInside && isPointerDown; }

		protected override void OnEnable()
		{
			base.OnEnable();
			EventSystem es = EventSystem.current;
			hasSelection = es != null && es.currentSelectedGameObject == gameObject;
			DoStateTransition(currentSelectionState, true);
		}

		protected override void OnDisable()
		{
			InstantClearState();
			base.OnDisable();
		}

		void OnSetProperty() { if (IsActive()) DoStateTransition(currentSelectionState, false); }
		protected override void OnCanvasGroupChanged() { OnSetProperty(); }

		protected virtual void InstantClearState()
		{
			isPointerInside = isPointerDown = hasSelection = false;
			if (m_Transition == Transition.Animation) TriggerAnimation(m_AnimationTriggers.normalTrigger);
		}

		// The state shown: with the Animation transition, the state's trigger on the Animator (the others draw nothing).
		protected virtual void DoStateTransition(SelectionState state, bool instant)
		{
			// Only the Animation transition shows anything in this stub; in Unity, ColorTint tints
			// the target graphic with the state's color and SpriteSwap swaps its sprite.
			if (m_Transition != Transition.Animation) return;
			string[] names = { m_AnimationTriggers.normalTrigger, m_AnimationTriggers.highlightedTrigger, m_AnimationTriggers.pressedTrigger, m_AnimationTriggers.disabledTrigger };
			TriggerAnimation(names[(int)state]);
		}

		void TriggerAnimation(string trigger)
		{
			Animator a = animator;
			if (a == null || !a.isActiveAndEnabled || string.IsNullOrEmpty(trigger)) return;
			a.ResetTrigger(m_AnimationTriggers.normalTrigger);
			a.ResetTrigger(m_AnimationTriggers.highlightedTrigger);
			a.ResetTrigger(m_AnimationTriggers.pressedTrigger);
			a.ResetTrigger(m_AnimationTriggers.disabledTrigger);
			a.SetTrigger(trigger);
		}

		void Evaluate() { if (IsActive()) DoStateTransition(currentSelectionState, false); }

		public virtual void OnPointerDown(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left) return;
			// Unity also requires a navigation mode other than None before it selects on pointer
			// down; this stub selects any interactable selectable.
			if (IsInteractable() && EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject, eventData);
			isPointerDown = true;
			Evaluate();
		}

		public virtual void OnPointerUp(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left) return;
			isPointerDown = false;
			Evaluate();
		}

		public virtual void OnPointerEnter(PointerEventData eventData) { isPointerInside = true; Evaluate(); }
		public virtual void OnPointerExit(PointerEventData eventData) { isPointerInside = false; Evaluate(); }
		public virtual void OnSelect(BaseEventData eventData) { hasSelection = true; Evaluate(); }
		public virtual void OnDeselect(BaseEventData eventData) { hasSelection = false; Evaluate(); }

		public virtual void Select()
		{
			EventSystem es = EventSystem.current;
			if (es != null) es.SetSelectedGameObject(gameObject);
		}
	}

	/// <summary>
	/// Unlike Unity's Button, this stub's Button handles no submit event, so only a left click
	/// invokes onClick.
	/// </summary>
	public class Button : Selectable, IPointerClickHandler
	{
		[Serializable]
		public class ButtonClickedEvent : UnityEvent { }

		[SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

		protected Button() { }

		public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left) return;
			if (!IsActive() || !IsInteractable()) return;
			m_OnClick.Invoke();
		}
	}
}
