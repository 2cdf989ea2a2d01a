/*
 * Maps font data and scale to system languages and stores the entry for the current language in
 * the static SelectedLanguageEntry. Awake builds the map from the serialized array, and
 * SetLanguages stores the languages. Whichever of the two runs second calls Init, so selection
 * waits for both, and later SetLanguages calls select again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Happy.Assertions;
using Happy.Feedback_;


public class FontSettings : MonoBehaviour 
{
	[Serializable]
	public class LanguageEntry
	{
		public SystemLanguage Language;
		public FontData FontData;
		public float Scale = 1.0f;
	}

	[SerializeField]
	public LanguageEntry[] LanguageSpecificSettings;
	private static FontSettings _this;


	public static Dictionary<SystemLanguage, LanguageEntry> MapLanguageSpecificSettings { get; private set; }
	public static LanguageEntry SelectedLanguageEntry;

	private static bool preinitialised = false;
	static public FontSettings Instance { get; set; }
	static public SystemLanguage Language;
	static public SystemLanguage DefaultLanguage;


	public void Awake()
	{
		_this = this;
		MapLanguageSpecificSettings = new Dictionary<SystemLanguage, LanguageEntry>();
		foreach(LanguageEntry le in LanguageSpecificSettings)
		{
			// Dictionary.Add throws if two entries share the same language.
			MapLanguageSpecificSettings.Add(le.Language, le);
		}
		if (preinitialised)
		{
			_this.Init(Language, DefaultLanguage);
		}
		preinitialised = true;
	}
	static public void SetLanguages(SystemLanguage language, SystemLanguage defaultLanguage)
	{
		Language = language;
		DefaultLanguage = defaultLanguage;
		if (preinitialised)
		{
			_this.Init(Language, DefaultLanguage);
		}
		preinitialised = true;
	}
	/// <summary>
	/// Prefers Language and falls back to DefaultLanguage; for example, if German is missing and
	/// English is present, English is selected. If neither is found, the previous selection is
	/// kept, and the error is logged only when there is no selection at all.
	/// </summary>
	public void Init(SystemLanguage Language, SystemLanguage DefaultLanguage)
	{
		if(MapLanguageSpecificSettings != null)
		{
			if(MapLanguageSpecificSettings.ContainsKey(Language))
			{
				SelectedLanguageEntry = MapLanguageSpecificSettings[Language];
			}
			else if(MapLanguageSpecificSettings.ContainsKey(DefaultLanguage))
			{
				SelectedLanguageEntry = MapLanguageSpecificSettings[DefaultLanguage];
			}
			if(SelectedLanguageEntry == null)
			{
				Debug.LogError("No Language found in the map" + Language + " " + DefaultLanguage);
			}
		}
	}
}
