/*
 * Request to buy a CarUpgrade with a chosen currency, with sender-only Success and Failure
 * replies. The properties are declared after the constructor but are still assigned once there.
 */
using UnityEngine;
using Happy.Messages;

namespace Crashers
{
	public class BuyUpgradeMsg : HappyMessageBase
	{
		public BuyUpgradeMsg(object sender, CarUpgrade upgrade, CurrencyId currencyId) : base (sender)
		{
			CarUpgrade = upgrade;
			CurrencyId = currencyId;
		}
		
		public CarUpgrade CarUpgrade { get; private set; }
		public CurrencyId CurrencyId { get; private set; }

		public static void _ForceAoT()
		{
			HappyMessengerHub hub = null;
			// default(Crashers.CurrencyId) gives the type's default value, which need not equal
			// the SoftCurrency used by the other messages' equivalents.
			hub.Publish<BuyUpgradeMsg>(new BuyUpgradeMsg(null, null, default(Crashers.CurrencyId)));
			hub.Publish<Success>(new Success(null));
			hub.Publish<Failure>(new Failure(null));
			hub.Subscribe<BuyUpgradeMsg>(_ => { });
			hub.Subscribe<Success>(_ => { });
			hub.Subscribe<Failure>(_ => { });
		}
		
		public class Success : HappyMessageBase
		{
			public Success(object sender) : base (sender)
			{
			}
		}
		
		public class Failure : HappyMessageBase
		{
			public Failure(object sender) : base (sender)
			{
			}
		}
	}
}
