// Stand-in for Unity (UnityEngine.UI): InputField. Setting text sends onValueChanged and shows it in the text
// component (the placeholder when empty). A click focuses it (the phone's keyboard opens); the phone's Type then
// enters the typed characters as the touch keyboard does (each through onValidateInput, up to characterLimit),
// and ends the edit: onValueChanged, then onEndEdit.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class InputField : Selectable, IPointerClickHandler
	{
		public delegate char OnValidateInput(string text, int charIndex, char addedChar);

		[Serializable]
		public class SubmitEvent : UnityEvent<string> { }

		[Serializable]
		public class OnChangeEvent : UnityEvent<string> { }

		[SerializeField] protected Text m_TextComponent;
		[SerializeField] protected Graphic m_Placeholder;
		[SerializeField] TouchScreenKeyboardType m_KeyboardType;
		[SerializeField] int m_CharacterLimit;
		[SerializeField] SubmitEvent m_OnEndEdit = new SubmitEvent();
		[SerializeField] OnChangeEvent m_OnValueChanged = new OnChangeEvent();
		[SerializeField] protected string m_Text = "";
		[NonSerialized] OnValidateInput validateInput;
		[NonSerialized] bool focused;

		protected InputField() { }

		public Graphic placeholder { get { return m_Placeholder; } set { m_Placeholder = value; } }
		public TouchScreenKeyboardType keyboardType { get { return m_KeyboardType; } set { m_KeyboardType = value; } }
		public int characterLimit { get { return m_CharacterLimit; } set { m_CharacterLimit = Math.Max(0, value); } }
		public SubmitEvent onEndEdit { get { return m_OnEndEdit; } set { m_OnEndEdit = value; } }
		public OnChangeEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
		public OnValidateInput onValidateInput { get { return validateInput; } set { validateInput = value; } }
		public bool isFocused { get { return focused; } }

		public string text
		{
			get { return m_Text; }
			set
			{
				value = value ?? "";
				if (m_CharacterLimit > 0 && value.Length > m_CharacterLimit) value = value.Substring(0, m_CharacterLimit);
				if (m_Text == value) return;
				m_Text = value;
				UpdateLabel();
				m_OnValueChanged.Invoke(m_Text);
			}
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			UpdateLabel();
		}

		protected override void OnDisable()
		{
			focused = false;
			base.OnDisable();
		}

		void UpdateLabel()
		{
			if (m_TextComponent != null) m_TextComponent.text = m_Text;
			if (m_Placeholder != null) m_Placeholder.enabled = string.IsNullOrEmpty(m_Text);
		}

		public void ActivateInputField() { if (IsActive() && IsInteractable()) focused = true; }

		// Ends the edit: onEndEdit with the text.
		public void DeactivateInputField()
		{
			if (!focused) return;
			focused = false;
			m_OnEndEdit.Invoke(m_Text);
		}

		public override void OnDeselect(BaseEventData eventData)
		{
			DeactivateInputField();
			base.OnDeselect(eventData);
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left) return;
			ActivateInputField();
		}

		// The touch keyboard's text: it replaces the field's, each character through onValidateInput ('\0' drops it),
		// up to characterLimit; then the keyboard is done and the edit ends.
		internal void KeyboardDone(string typed)
		{
			string result = "";
			foreach (char typedChar in typed)
			{
				if (m_CharacterLimit > 0 && result.Length >= m_CharacterLimit) break;
				char c = validateInput != null ? validateInput(result, result.Length, typedChar) : typedChar;
				if (c != '\0') result += c;
			}
			text = result;
			DeactivateInputField();
		}
	}
}
