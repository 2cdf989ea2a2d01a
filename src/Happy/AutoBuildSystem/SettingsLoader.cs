using Newtonsoft.Json;
using UnityEngine;

namespace Happy.AutoBuildSystem
{
	public static class SettingsLoader
	{
		/// <summary>
		/// Reads the build settings from the JSON text asset at the Resources path.
		/// </summary>
		public static Settings LoadSettings(string path)
		{
			TextAsset settingsAsset = Resources.Load<TextAsset>(path);
			return JsonConvert.DeserializeObject<Settings>(settingsAsset.text);
		}
	}
}
