using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Happy.Localization
{
	/// <summary>
	/// Shows the localised text of its id on the Text beside it. An empty id shows DefaultText when one is set (else
	/// the text stays as it is). Loca tags in the text are filled in by the Text itself (HappyText).
	/// </summary>
	public class LocalizedText : MonoBehaviour
	{
		[Inject]
		private ILocalizationService LocalizationService;

		[SerializeField]
		private string _textId;

		private string _defaultText;
		private bool ReturnStringCheck;

		public string TextID
		{
			get { return _textId; }
			set { SetTextId(value); }
		}

		public string DefaultText
		{
			set { _defaultText = value; }
		}

		/// <summary>
		/// Shows the text of the id. With returnStringCheck, an id the table does not hold leaves the text as it is
		/// instead of showing the bare id.
		/// </summary>
		public void SetTextId(string id, bool returnStringCheck = false)
		{
			_textId = id;
			ReturnStringCheck = returnStringCheck;
			if (LocalizationService != null)
			{
				UpdateText();
			}
		}

		private void Start()
		{
			if (LocalizationService != null)
			{
				UpdateText();
			}
		}

		private void UpdateText()
		{
			Text text = GetComponent<Text>();
			if (text == null)
			{
				Debug.LogWarning("LocalizedText on " + name + " has no Text");
				return;
			}

			if (string.IsNullOrEmpty(_textId))
			{
				if (_defaultText != null)
				{
					text.text = _defaultText;
				}
				return;
			}

			string localized = LocalizationService.GetLocalizedText(_textId);
			if (ReturnStringCheck && localized == _textId)
			{
				return;
			}
			text.text = localized;
		}
	}
}
