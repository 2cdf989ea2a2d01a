/*
 * Mutable soft and hard currency amounts with value equality. Add increases them in place from
 * another Currency, and Subtract lowers them by a Price.
 */
using System;
using Zenject;

namespace Crashers
{
	[Serializable]
	public class Currency
	{
		public Currency()
			: this(0, 0)
		{
		}

		public Currency(int softCurrency, int hardCurrency)
		{
			SoftCurrency = softCurrency;
			HardCurrency = hardCurrency;
		}

		public Currency(Currency other)
			: this(other.SoftCurrency, other.HardCurrency)
		{
		}

		public int SoftCurrency { get; set; }

		public int HardCurrency { get; set; }

		public void Add(Currency other)
		{
			SoftCurrency += other.SoftCurrency;
			HardCurrency += other.HardCurrency;
		}

		public void Subtract(Price price)
		{
			SoftCurrency -= price.SoftCurrency;
			HardCurrency -= price.HardCurrency;
		}

		public override bool Equals(object obj)
		{
			var other = obj as Currency;
			return Equals(other);
		}

		/// <summary>
		/// Equal when both amounts match. Null is unequal, and so is any non-Currency passed
		/// through the object overload.
		/// </summary>
		public bool Equals(Currency other)
		{
			return other != null &&
				SoftCurrency == other.SoftCurrency &&
				HardCurrency == other.HardCurrency;
		}

		/// <summary>
		/// XOR keeps equal values on equal hashes, but different pairs can collide, e.g. (3,3) and
		/// (0,0).
		/// </summary>
		public override int GetHashCode()
		{
			return SoftCurrency ^ HardCurrency;
		}
	}
}
