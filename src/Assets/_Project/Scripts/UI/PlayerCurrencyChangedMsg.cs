using Happy.Messages;

namespace Crashers
{
	/// <summary>
	/// The player's currency changed by CurrencyChange from OldCurrency (WasPurchased: bought, not earned).
	/// </summary>
	public class PlayerCurrencyChangedMsg : HappyMessageBase
	{
		public Currency OldCurrency;
		public Currency CurrencyChange;
		public bool WasPurchased;

		public PlayerCurrencyChangedMsg(object sender, Currency oldCurrency, Currency currencyChange, bool wasPurchased) : base(sender)
		{
			OldCurrency = oldCurrency;
			CurrencyChange = currencyChange;
			WasPurchased = wasPurchased;
		}
	}
}
