/*
 * Serializable material records. SingleMaterialInfo describes one material, and
 * MaterialBalanceData groups such records by string key under a shared priority and localization
 * ids.
 */
using System;
using System.Collections.Generic;

namespace Crashers
{
	[Serializable]
	public class SingleMaterialInfo
	{
		public string Id;
		public string MaterialTypeId;
		public string LocaId;
		public string ImgId;
		public int UpgradeCost;
		public int Rarity;
	}

	[Serializable]
	public class MaterialBalanceData
	{
		public int Priority;
		public string LocaId;
		public string DescriptionId;
		public Dictionary<string, SingleMaterialInfo> Materials;
	}
}
