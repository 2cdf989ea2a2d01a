/*
 * Request to buy an offer, identified by a string id, for a given car configuration. Success
 * carries only its sender, and Failure carries the currency involved.
 */
using UnityEngine;
using Happy.Messages;

namespace Crashers
{
	public class BuyDarkwebOfferMsg : HappyMessageBase
	{
		#region PUBLIC
		public CarConfig CarConfig { get; private set; }
		public string OfferId { get; private set; }

		public BuyDarkwebOfferMsg (object sender, CarConfig carConfig, string offerId) : base(sender)
		{
			CarConfig = carConfig;
			OfferId = offerId;
		}

		/// <summary>
		/// Only references the generic hub calls for these three types; hub is null, so running it
		/// throws at once.
		/// </summary>
		public static void _ForceAoT()
		{
			HappyMessengerHub hub = null;
			hub.Publish<BuyDarkwebOfferMsg>(new BuyDarkwebOfferMsg(null, null, null));
			hub.Publish<Success>(new Success(null));
			hub.Publish<Failure>(new Failure(null, Crashers.CurrencyId.SoftCurrency));
			hub.Subscribe<BuyDarkwebOfferMsg>(_ => { });
			hub.Subscribe<Success>(_ => { });
			hub.Subscribe<Failure>(_ => { });
		}
		
		public class Success : HappyMessageBase
		{
			public Success (object sender) : base(sender)
			{
				
			}
		}
		
		public class Failure : HappyMessageBase
		{
			public CurrencyId CurrencyId;
			/// <summary>
			/// The constructor does not set error, so it stays null unless a publisher assigns it
			/// before publishing.
			/// </summary>
			public string error;
			
			public Failure (object sender, CurrencyId currId) : base(sender)
			{
				CurrencyId = currId;
			}	
		}
		#endregion
	}
}
