/*
 * Material lookup data built from id mapping tables and material groups. Initialize flattens the
 * groups into Materials, which stays null until it is called.
 */
using System;
using System.Collections.Generic;

namespace Crashers
{
	[Serializable]
	public class MaterialFrontendData
	{
		public Dictionary<string, string> MaterialTypeIntIdsToStringIds;
		public Dictionary<string, string> MaterialIntIdsToStringIds;
		public Dictionary<string, MaterialBalanceData> MaterialBalanceData;

		public Dictionary<string, SingleMaterialInfo> Materials;

		public void Initialize () {
			Materials = new Dictionary<string, SingleMaterialInfo> ();

			foreach (var materialGroup in MaterialBalanceData) {
				foreach (var material in materialGroup.Value.Materials) {
					// Add throws if two groups share a material key.
					Materials.Add (material.Key, material.Value);
				}
			}
		}

		public string GetIntIdFromStringId (string materialStringId)
		{
			// Reverse lookup by linear scan: the first matching key wins, and "-1" is returned
			// with a logged error when none matches.
			foreach (var kvp in MaterialIntIdsToStringIds) {

				if (kvp.Value == materialStringId) {
					return kvp.Key;
				}
			}

			UnityEngine.Debug.LogError ("No int id found for the material string id " + materialStringId + ".");
			return "-1";
		}
	}
}
