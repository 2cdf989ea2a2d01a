/*
 * Request, Success and Failure messages that all carry only their sender, so subscribers tell them
 * apart by type alone.
 */
using UnityEngine;
using Happy.Messages;

namespace Crashers
{
	public class BuyStandardRepairMsg : HappyMessageBase
	{
		public BuyStandardRepairMsg(object sender) : base (sender)
		{
		}

		/// <summary>
		/// Names the hub's generic calls for the three types; the hub is null, so calling this
		/// throws.
		/// </summary>
		public static void _ForceAoT()
		{
			HappyMessengerHub hub = null;
			hub.Publish<BuyStandardRepairMsg>(new BuyStandardRepairMsg(null));
			hub.Publish<Success>(new Success(null));
			hub.Publish<Failure>(new Failure(null));
			hub.Subscribe<BuyStandardRepairMsg>(_ => { });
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
