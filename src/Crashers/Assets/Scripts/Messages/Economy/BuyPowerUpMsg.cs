/*
 * Carries a power-up and currency along with an int confirmation value, and defines Success and
 * Failure replies. The replies' extra fields are public and mostly left unset by their
 * constructors, so publishers fill them after creation.
 */
using UnityEngine;
using Happy.Messages;

namespace Crashers
{
	/// <summary>
	/// Buy a PowerUp message.
	/// </summary>
	public class BuyPowerUpMsg : HappyMessageBase
	{
		#region PUBLIC
		public PowerUpInfo PowerUp { get; private set; }
		public CurrencyId CurrencyId { get; private set; }
		/// <summary>
		/// This is an int rather than a bool. The only value passed in this code is 1, and this
		/// type gives values no meaning of its own.
		/// </summary>
		public int Confirmed { get; private set; }
		
		public BuyPowerUpMsg (object sender, PowerUpInfo powerUp, CurrencyId currencyId, int confirmed) : base(sender)
		{
			PowerUp = powerUp;
			CurrencyId = currencyId;
			Confirmed = confirmed;
		}

		public static void _ForceAoT()
		{
			HappyMessengerHub hub = null;
			hub.Publish<BuyPowerUpMsg>(new BuyPowerUpMsg(null, null, Crashers.CurrencyId.SoftCurrency, 1));
			hub.Publish<Success>(new Success(null));
			hub.Publish<Failure>(new Failure(null, Crashers.CurrencyId.SoftCurrency, null));
			hub.Subscribe<BuyPowerUpMsg>(_ => { });
			hub.Subscribe<Success>(_ => { });
			hub.Subscribe<Failure>(_ => { });
		}
		
		public class Success : HappyMessageBase
		{
			/// <summary>
			/// The Success constructor does not set PowerUp, so it stays null until assigned.
			/// </summary>
			public PowerUpInfo PowerUp;
			
			public Success (object sender) : base(sender)
			{
				
			}
		}
		
		public class Failure : HappyMessageBase
		{
			public CurrencyId CurrencyId;
			public PowerUpInfo PowerUp;
			public string error;
			/// <summary>
			/// originalSender is internal and never set here, so only code in the same assembly can
			/// fill it.
			/// </summary>
			internal object originalSender;
			
			public Failure (object sender, CurrencyId currId, PowerUpInfo powerUp) : base(sender)
			{
				CurrencyId = currId;
				PowerUp = powerUp;
			}
		}
		#endregion
	}
}
