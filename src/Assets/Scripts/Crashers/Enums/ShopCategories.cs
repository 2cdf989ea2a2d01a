namespace Crashers
{
	public enum ShopCategories
	{
		Featured = 0,
		Gold = 1,
		Powerups = 2,
		Sponsors = 3,
		WeekendDeal = 4,
	}
}
