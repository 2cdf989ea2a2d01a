/*
 * Request carrying a SponsorInfo, a currency and an int confirmation value. Success is
 * sender-only, while Failure holds error, driver, weightId, sponsorId and originalSender fields.
 */
using UnityEngine;
using Happy.Messages;

namespace Crashers
{
	public class BuySponsorMsg : HappyMessageBase
	{
		#region PUBLIC
		public SponsorInfo Sponsor { get; private set; }
		public CurrencyId CurrencyId { get; private set; }
		/// <summary>
		/// This is an int, not a bool; 1 is the only value passed in this code.
		/// </summary>
		public int Confirmed { get; private set; }
	
		public BuySponsorMsg (object sender, SponsorInfo sponsor, CurrencyId currencyId, int confirmed) : base(sender)
		{
			Sponsor = sponsor;
			CurrencyId = currencyId;
			Confirmed = confirmed;
		}

		public static void _ForceAoT()
		{
			HappyMessengerHub hub = null;
			hub.Publish<BuySponsorMsg>(new BuySponsorMsg(null, null, Crashers.CurrencyId.SoftCurrency, 1));
			hub.Publish<Success>(new Success(null));
			hub.Publish<Failure>(new Failure(null));
			hub.Subscribe<BuySponsorMsg>(_ => { });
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
			public string error;
			public string driver;
			public string weightId;
			public string sponsorId;
			internal object originalSender;
			
			/// <summary>
			/// None of Failure's fields are set here, so each stays null until assigned after
			/// creation.
			/// </summary>
			public Failure (object sender) : base(sender)
			{
				
			}
		}
		#endregion
	}
}
