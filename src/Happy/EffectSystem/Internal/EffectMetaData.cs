using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

namespace Happy.EffectSystem.Internal
{
	/// <summary>
	/// The meta data of the effects, read from a JSON text asset under Resources (given by its project path, e.g.
	/// "Assets/Resources/HappyEffects/_HappyMeta.json"): for each effect's name, its entry.
	/// </summary>
	public class EffectMetaData
	{
		private const string ResourcesFolder = "Resources/";

		private readonly string ResourcePath;
		private Dictionary<string, EffectMetaDataEntrySerialized> Entries;

		public EffectMetaData(string jsonPath)
		{
			string path = jsonPath.Substring(jsonPath.IndexOf(ResourcesFolder) + ResourcesFolder.Length);
			ResourcePath = Path.ChangeExtension(path, null);
		}

		public Dictionary<string, EffectMetaDataEntrySerialized> LoadMetaDataRaw()
		{
			TextAsset metaData = Resources.Load<TextAsset>(ResourcePath);
			return JsonConvert.DeserializeObject<Dictionary<string, EffectMetaDataEntrySerialized>>(metaData.text);
		}

		/// <summary>
		/// The effect and all the effects it is composed of, each once.
		/// </summary>
		public EffectId[] ListDependencies(EffectId effectId)
		{
			if (Entries == null)
			{
				Entries = LoadMetaDataRaw();
			}
			List<EffectId> dependencies = new List<EffectId>();
			AddWithDependencies(effectId, dependencies);
			return dependencies.ToArray();
		}

		private void AddWithDependencies(EffectId effectId, List<EffectId> dependencies)
		{
			if (dependencies.Contains(effectId))
			{
				return;
			}
			dependencies.Add(effectId);
			EffectMetaDataEntrySerialized entry;
			if (Entries.TryGetValue(EffectGenerics.GetEffectNameString(effectId), out entry) && entry.Dependencies != null)
			{
				foreach (string dependency in entry.Dependencies)
				{
					AddWithDependencies(EffectGenerics.GetEffectId(dependency), dependencies);
				}
			}
		}
	}
}
