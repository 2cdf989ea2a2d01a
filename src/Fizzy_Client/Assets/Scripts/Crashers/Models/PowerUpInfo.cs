/*
 * Power-up description with price, unlock, charge and offer data. The sponsor and purchase flags
 * are fixed, and the compare overloads test identity by Id, Category and Slot.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using UnityEngine;

namespace Crashers
{
	public class PowerUpInfo : IPowerItemInfo
	{
		public PowerUpInfo()
		{
			
		}

		public string Id { get; set; }

		public int Slot { get; set; }

		public Price Cost { get; set; }

		public string LocalizedTitleId { get; set; }

		public string LocalizedDescriptionId { get; set; }

		public string IconId { get; set; }

		public float UnlockAfterRace { get; set; }

		public string UnlockInZone  { get; set; }

		public int MaxCharges { get; set; }

		public PowerItemExpirationType ExpirationType { get; set; }

		public float Charges { get; set; }

		public int Category { get; set; }

		public DarkwebPowerItemOfferData DiscountOfferData { get; set; }

		/// <summary>
		/// True whenever a discount offer is attached.
		/// </summary>
		public bool IsOfferAvailable { get { return DiscountOfferData != null; } }

		public long LastUpdateTime { get; set; }

		public bool IsSoftCurrencyPurchasable { get { return true; } }

		public bool IsHardCurrencyPurchasable { get { return true; } }

		public bool IsSponsor { get { return false; } }

		/// <summary>
		/// Formats as the id followed by the slot, for example X (Slot 2).
		/// </summary>
		public override string ToString()
		{
			return string.Format("{0} (Slot {1})", Id, Slot);
		}

		/// <summary>
		/// Matches when Id, Category and Slot are all equal; other must not be null.
		/// </summary>
		public bool compare(PowerUpInfo other)
		{
			if(other.Id == this.Id && other.Category == this.Category && other.Slot == this.Slot)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Returns false for null or for any item that is not a PowerUpInfo, then applies the same
		/// three-field test.
		/// </summary>
		public bool compare(IPowerItemInfo other)
		{
			PowerUpInfo o = other as PowerUpInfo;

			if(o != null && o.Id == this.Id && o.Category == this.Category && o.Slot == this.Slot)
			{
				return true;
			}

			return false;
		}
	}
}
