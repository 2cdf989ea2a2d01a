/*
 * Two-currency cost whose amounts can't be changed from outside the class after construction.
 */
using Zenject;

namespace Crashers
{
	public class Price
	{
		public Price()
			: this(0, 0)
		{
		}

		public Price(int softCurrency, int hardCurrency)
		{
			SoftCurrency = softCurrency;
			HardCurrency = hardCurrency;
		}

		public Price(Price price)
			: this(price.SoftCurrency, price.HardCurrency)
		{
		}

		public int SoftCurrency { get; private set; }

		public int HardCurrency { get; private set; }

		/// <summary>
		/// Returns a copy that keeps only the chosen currency; any id other than SoftCurrency keeps
		/// the hard amount. E.g. (100, 5) with SoftCurrency gives (100, 0).
		/// </summary>
		public Price GetPriceForPaymentMethod(CurrencyId currencyId)
		{
			var price = new Price(this);

			if(currencyId == CurrencyId.SoftCurrency)
			{
				price.HardCurrency = 0;
			}
			else
			{
				price.SoftCurrency = 0;
			}

			return price;
		}

		public bool IsZero
		{
			get
			{
				return SoftCurrency == 0 && HardCurrency == 0;
			}
		}
	}
}
