/*
 * Declares a contract that turns one text payload into per-language tables mapping string keys to
 * string values.
 */
using System.Collections.Generic;
using UnityEngine;

public interface ILocalizationImporter
{
	Dictionary<SystemLanguage, Dictionary<string, string>> ImportData(string data);
}
