using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Happy.Feedback_;

namespace Happy.Localization
{
	/// <summary>
	/// Texts from the CSV text asset Resources/Localization: a header row "Id,English[,German,...]" (languages by their
	/// SystemLanguage name), then one row per text id. Fields follow CSV: quoted when they hold commas, quotes
	/// (doubled) or line breaks. The device's language is used when the table has it, else English; a text missing in
	/// that language falls back to English, a missing id shows as the id itself.
	/// </summary>
	public class HappyCSVLocalizationService : ILocalizationService
	{
		private const string LOG_TAG = "HappyCSVLocalizationService";
		private const string RESOURCE_PATH = "Localization";
		private const SystemLanguage DEFAULT_LANGUAGE = SystemLanguage.English;

		private readonly Dictionary<SystemLanguage, Dictionary<string, string>> Texts = new Dictionary<SystemLanguage, Dictionary<string, string>>();

		public SystemLanguage Language { get; private set; }

		public HappyCSVLocalizationService()
		{
			TextAsset table = Resources.Load<TextAsset>(RESOURCE_PATH);
			if (table == null)
			{
				Feedback.Error(LOG_TAG, "Localization table not found in Resources: " + RESOURCE_PATH);
			}
			else
			{
				Import(table.text);
			}

			Language = Texts.ContainsKey(Application.systemLanguage) ? Application.systemLanguage : DEFAULT_LANGUAGE;
			Feedback.Log(LOG_TAG, "Language: " + Language);
		}

		public string GetLocalizedText(string key)
		{
			if (string.IsNullOrEmpty(key))
			{
				return string.Empty;
			}

			string text;
			if (Find(Language, key, out text) || Find(DEFAULT_LANGUAGE, key, out text))
			{
				return text;
			}

			Feedback.Warning(LOG_TAG, "No text for id " + key);
			return key;
		}

		private bool Find(SystemLanguage language, string key, out string text)
		{
			Dictionary<string, string> texts;
			text = null;
			return Texts.TryGetValue(language, out texts) && texts.TryGetValue(key, out text) && text.Length > 0;
		}

		private void Import(string csv)
		{
			List<List<string>> rows = ParseCSV(csv);
			if (rows.Count == 0)
			{
				Feedback.Error(LOG_TAG, "Localization table is empty");
				return;
			}

			List<string> header = rows[0];
			var columns = new SystemLanguage?[header.Count];
			for (int column = 1; column < header.Count; column++)
			{
				SystemLanguage language;
				if (Enum.TryParse(header[column].Trim(), true, out language))
				{
					columns[column] = language;
					Texts[language] = new Dictionary<string, string>();
				}
				else
				{
					Feedback.Warning(LOG_TAG, "Unknown language column " + header[column]);
				}
			}

			for (int row = 1; row < rows.Count; row++)
			{
				string id = rows[row][0].Trim();
				if (id.Length == 0)
				{
					continue;
				}

				for (int column = 1; column < rows[row].Count && column < columns.Length; column++)
				{
					if (columns[column].HasValue)
					{
						Texts[columns[column].Value][id] = rows[row][column];
					}
				}
			}
		}

		// Records of fields; a quoted field may hold commas, line breaks and doubled quotes.
		private static List<List<string>> ParseCSV(string csv)
		{
			var rows = new List<List<string>>();
			var row = new List<string>();
			var field = new StringBuilder();
			bool quoted = false;

			for (int i = 0; i < csv.Length; i++)
			{
				char c = csv[i];
				if (quoted)
				{
					if (c != '"')
						field.Append(c);
					else if (i + 1 < csv.Length && csv[i + 1] == '"')
						field.Append(csv[++i]);
					else
						quoted = false;
				}
				else if (c == '"')
				{
					quoted = true;
				}
				else if (c == ',')
				{
					row.Add(field.ToString());
					field.Length = 0;
				}
				else if (c == '\n' || c == '\r')
				{
					if (c == '\r' && i + 1 < csv.Length && csv[i + 1] == '\n')
						i++;
					EndRow(rows, row, field);
					row = new List<string>();
				}
				else
				{
					field.Append(c);
				}
			}
			EndRow(rows, row, field);
			return rows;
		}

		private static void EndRow(List<List<string>> rows, List<string> row, StringBuilder field)
		{
			row.Add(field.ToString());
			field.Length = 0;
			if (row.Count > 1 || row[0].Trim().Length > 0)
			{
				rows.Add(row);
			}
		}
	}
}
