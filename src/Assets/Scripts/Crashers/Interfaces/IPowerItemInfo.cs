/*
 * Describes a buyable power item: id, price, localization and icon ids, unlock race and zone,
 * charges and expiry, category, offer data, and read-only purchase and sponsor flags. Charges is a
 * float while MaxCharges is an int.
 */
namespace Crashers 
{
	public interface IPowerItemInfo
	{
		string Id { get; set; }

		Price Cost { get; set; }

		string LocalizedTitleId { get; set; }

		string LocalizedDescriptionId { get; set; }

		string IconId { get; set; }

		float UnlockAfterRace { get; set; }

		string UnlockInZone { get; set; }

		int MaxCharges { get; set; }

		PowerItemExpirationType ExpirationType { get; set; }

		float Charges { get; set; }

		int Category { get; set; }

		DarkwebPowerItemOfferData DiscountOfferData { get; set; }

		bool IsOfferAvailable { get; }

		long LastUpdateTime { get; set; }

		bool IsSoftCurrencyPurchasable { get; }

		bool IsHardCurrencyPurchasable { get; }

		bool IsSponsor { get; }
	}
}
