/*
 * Request to buy multiplayer tickets with a chosen currency. Success returns a
 * MultiplayerTicketInfo, and Failure offers an error string.
 */
using UnityEngine;
using Happy.Messages;

namespace Crashers
{
	public class BuyMultiplayerTicketMsg : HappyMessageBase
	{
		#region PUBLIC
		public CurrencyId CurrencyId;

		public BuyMultiplayerTicketMsg(object sender, CurrencyId currencyId) : base (sender)
		{
			CurrencyId = currencyId;
		}

		/// <summary>
		/// Like the other message types' _ForceAoT methods, this only names the generic hub calls;
		/// the null hub makes it throw if executed.
		/// </summary>
		public static void _ForceAoT()
		{
			HappyMessengerHub hub = null;
			hub.Publish<BuyMultiplayerTicketMsg>(new BuyMultiplayerTicketMsg(null, Crashers.CurrencyId.SoftCurrency));
			hub.Publish<Success>(new Success(null, null));
			hub.Publish<Failure>(new Failure(null));
			hub.Subscribe<BuyMultiplayerTicketMsg>(_ => { });
			hub.Subscribe<Success>(_ => { });
			hub.Subscribe<Failure>(_ => { });
		}

		public class Success : HappyMessageBase
		{
			public MultiplayerTicketInfo MPTickets;

			public Success(object sender, MultiplayerTicketInfo mpTickets) : base (sender)
			{
				MPTickets = mpTickets;
			}
		}

		public class Failure : HappyMessageBase
		{
			/// <summary>
			/// The constructor does not assign error, so it remains null until set after
			/// construction.
			/// </summary>
			public string error;

			public Failure (object sender) : base(sender)
			{
				
			}
		}
		#endregion
	}
}
