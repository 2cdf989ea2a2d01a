using System;
using System.Collections.Generic;

namespace Crashers
{
	/// <summary>
	/// Sponsor data exposed as a power item. IsSponsor is always true, and sponsors can be bought
	/// only with hard currency.
	/// </summary>
	public class SponsorInfo : IPowerItemInfo
	{
		/// <summary>
		/// List of Effects, when this sponsor is rolled in
		/// </summary>
		public List<SponsorEffect> Effects;

		/// <summary>
		/// Unique ID
		/// </summary>
		public string Id { get; set; }

		/// <summary>
		/// Shop Price - currency and amount
		/// </summary>
		public Price Cost { get; set; }

		/// <summary>
		/// String ID for this sponsor's title
		/// </summary>
		public string LocalizedTitleId { get; set; }

		/// <summary>
		/// String ID for this sponsor's description
		/// </summary>
		public string LocalizedDescriptionId { get; set; }

		/// <summary>
		/// Asset path to this sponsor's icon
		/// </summary>
		public string IconId { get; set; }

		/// <summary>
		/// Number to identify at which race this gets unlocked
		/// </summary>
		public float UnlockAfterRace { get; set; }

        public string UnlockInZone { get; set; }

		/// <summary>
		/// Number to identify maximum charges for this sponsorsinfo
		/// </summary>
		public int MaxCharges { get; set; }

		/// <summary>
		/// Determines when this Power Item's charges are expired after equipping it
		/// </summary>
		public PowerItemExpirationType ExpirationType { get; set; }

		/// <summary>
		/// Number to identify which charges for this sponsorsinfo
		/// </summary>
		public float Charges { get; set; }

		/// <summary>
		/// Category for the sponsors
		/// </summary>
		public int Category { get; set; }

		/// <summary>
		/// Make SponsorInfo Compatible with a IPowerItemInfo data.  IsSponsor is always returned as true
		/// </summary>
		public bool IsSponsor { get { return true; } } 

		public DarkwebPowerItemOfferData DiscountOfferData { get; set; }
		/// <summary>
		/// An offer exists exactly when DiscountOfferData is set.
		/// </summary>
		public bool IsOfferAvailable { get { return DiscountOfferData != null; } }

		public long LastUpdateTime { get; set; }

		public bool IsSoftCurrencyPurchasable { get { return false; } }

		public bool IsHardCurrencyPurchasable { get { return true; } } //Since IsSoftCurrencyPurchasable is always false, this has to be true - otherwise sponsors are not purchasable at all.

		/// <summary>
		/// Equality and hash use Id only, so instances with the same Id are the same key in sets
		/// and dictionaries. Id must be set before either is used. Null or another type compares as
		/// not equal.
		/// </summary>
		public override bool Equals(object obj)
		{
			SponsorInfo item = obj as SponsorInfo;
			if (item == null)
			{
				return false;
			}

			return Id.Equals(item.Id);
		}

		public override int GetHashCode()
		{
			return Id.GetHashCode();
		}
	}
}
