/*
 * Rarity tiers from Common, value zero, up to Legendary, value four.
 */
namespace Crashers
{
	public enum RarityId
	{
		Common,
		Uncommon,
		Rare,
		Epic,
		Legendary
	}
}
