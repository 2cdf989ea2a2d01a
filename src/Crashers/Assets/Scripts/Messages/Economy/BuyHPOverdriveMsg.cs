/*
 * Request naming the car for an HP overdrive purchase, with sender-only Success and Failure
 * replies. The outer class has no access modifier, so it and its nested public replies are visible
 * only inside their assembly.
 */
using UnityEngine;
using Happy.Messages;

namespace Crashers
{
	class BuyHPOverdriveMsg : HappyMessageBase
	{
		#region PUBLIC
		public CarConfig Car {get; private set;}

		public BuyHPOverdriveMsg (object sender, CarConfig car) : base(sender)
		{
			Car = car;
		}

		/// <summary>
		/// Publish and Subscribe are called on a null hub, so this throws if run.
		/// </summary>
		public static void _ForceAoT()
		{
			HappyMessengerHub hub = null;
			hub.Publish<BuyHPOverdriveMsg>(new BuyHPOverdriveMsg(null, null));
			hub.Publish<Success>(new Success(null));
			hub.Publish<Failure>(new Failure(null));
			hub.Subscribe<BuyHPOverdriveMsg>(_ => { });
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
			public Failure (object sender) : base(sender)
			{

			}
		}
		#endregion //PUBLIC
	}
}
