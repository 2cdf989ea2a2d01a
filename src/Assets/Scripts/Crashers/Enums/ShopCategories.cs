namespace Crashers
{
	/// <summary>
	/// Values are explicit, so reordering members keeps their numbers. Criticism uses -1, outside
	/// the 0 to 4 range.
	/// </summary>
	public enum ShopCategories
	{
		Featured = 0,
		Gold = 1,
		Powerups = 2,
		Sponsors = 3,
		WeekendDeal = 4,
		// The power item category of the sponsors (IPowerItemInfo.Category), as the dark web's and the shop's sponsor pages ask for it.
		Criticism = -1,
	}
}
