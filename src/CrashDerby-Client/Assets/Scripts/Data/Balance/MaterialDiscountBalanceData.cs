/*
 * Serializable discount settings holding a maximum discount and one worth value per rarity.
 */
using UnityEngine;

namespace Crashers
{
	[System.Serializable]
	public class MaterialDiscountBalanceData
	{
		public float MaxDiscount { get; set; }
		public float CommonWorth { get; set; }
		public float UncommonWorth { get; set; }
		public float RareWorth { get; set; }
		public float EpicWorth { get; set; }
		public float LegendaryWorth { get; set; }

		/// <summary>
		/// Maps a rarity to its configured worth; any rarity outside the five listed returns 0, so
		/// it adds nothing.
		/// </summary>
		public float GetWorth (RarityId rarity) {
			switch (rarity) {
			case RarityId.Common: 
				return CommonWorth;
			case RarityId.Uncommon: 
				return UncommonWorth;
			case RarityId.Rare: 
				return RareWorth;
			case RarityId.Epic: 
				return EpicWorth;
			case RarityId.Legendary: 
				return LegendaryWorth;
			default:
				return 0;
			}
		}
	}
}
