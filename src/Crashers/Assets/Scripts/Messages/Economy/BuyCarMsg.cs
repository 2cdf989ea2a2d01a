/*
 * Request to buy a car by id with a chosen currency and a confirmation flag. It has a Success
 * reply carrying the new CarConfig and a Failure reply carrying the currency, car id and a
 * message. All payloads are public mutable fields rather than private-set properties, so any
 * holder of a message can change them.
 */
using Happy.Messages;

namespace Crashers
{
	public class BuyCarMsg : HappyMessageBase
	{
		public string CarId;
		
		public CurrencyId CurrencyId;
		public bool IsPurchaseConfirmed;
		
		public BuyCarMsg(object sender, string carId, CurrencyId currencyId, bool isPurchaseConfirmed) : base (sender)
		{
			CarId = carId;
			CurrencyId = currencyId;
			IsPurchaseConfirmed = isPurchaseConfirmed;			
		}

		public static void _ForceAoT()
		{
			HappyMessengerHub hub = null;
			// The full name Crashers.CurrencyId points at the type rather than at the CurrencyId
			// field declared in this class.
			hub.Publish<BuyCarMsg>(new BuyCarMsg(null, null, Crashers.CurrencyId.SoftCurrency, false));
			hub.Publish<Success>(new Success(null, null));
			hub.Publish<Failure>(new Failure(null, Crashers.CurrencyId.SoftCurrency, null, string.Empty));
			hub.Subscribe<BuyCarMsg>(_ => { });
			hub.Subscribe<Success>(_ => { });
			hub.Subscribe<Failure>(_ => { });
		}
		
		public class Success : HappyMessageBase
		{
			public CarConfig NewCar;
			
			public Success(object sender, CarConfig newCar) : base (sender)
			{
				NewCar = newCar;
			}
		}
		
		public class Failure : HappyMessageBase
		{
			public CurrencyId CurrencyId;
			public string Message;
			public string CarId;
			
			/// <summary>
			/// The arguments are currency, car id, then message. The last two are both strings, so
			/// swapping them still compiles but stores the text in the wrong field.
			/// </summary>
			public Failure (object sender, CurrencyId currId, string carId, string message) : base (sender)
			{
				Message = message;
				CurrencyId = currId;
				CarId = carId;
			}	
		}
	}
}
