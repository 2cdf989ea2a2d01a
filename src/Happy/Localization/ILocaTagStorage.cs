using System;

namespace Happy.Localization
{
	/// <summary>
	/// Values of the loca tags: a localised text may hold §TAG§, which is shown as the value last set for TAG.
	/// </summary>
	public interface ILocaTagStorage
	{
		/// <summary>
		/// Called with the tag whenever a tag's value is set.
		/// </summary>
		event Action<string> OnLocaTagChanged;

		void SetLocaTag(string tag, string value);

		/// <summary>
		/// The value of the tag; the tag itself while none has been set.
		/// </summary>
		string GetLoca(string tag);
	}
}
