using UnityEngine;

namespace Happy.Localization
{
	public interface ILocalizationService
	{
		/// <summary>
		/// The language the texts are shown in.
		/// </summary>
		SystemLanguage Language { get; }

		/// <summary>
		/// The text of the id in the current language. Loca tags in it (§TAG§) are left for the text component
		/// that shows it (HappyText) to fill in.
		/// </summary>
		string GetLocalizedText(string key);
	}
}
