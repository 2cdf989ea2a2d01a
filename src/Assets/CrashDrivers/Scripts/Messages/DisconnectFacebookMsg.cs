/*
 * Defines three hub messages that hold no data: the request and its nested Success and Failure.
 * Success and Failure differ only by type, so subscribers tell the outcomes apart by the type they
 * subscribe to.
 */
using System;
using Happy.Messages;

namespace Crashers {
	public class DisconnectFacebookMsg : HappyMessageBase {
		public DisconnectFacebookMsg(object sender) : base(sender) {}

		/// <summary>
		/// References each Publish and Subscribe instantiation through a null hub with empty
		/// handlers.
		/// </summary>
		public static void _ForceAoT() {
			HappyMessengerHub hub = null;
			hub.Publish<DisconnectFacebookMsg>(new DisconnectFacebookMsg(null));
			hub.Publish<Success>(new Success(null));
			hub.Publish<Failure>(new Failure(null));
			hub.Subscribe<DisconnectFacebookMsg>(_ => { });
			hub.Subscribe<Success>(_ => { });
			hub.Subscribe<Failure>(_ => { });
		}

		public class Success : HappyMessageBase {
			public Success(object sender) : base(sender) {}
		}
		public class Failure : HappyMessageBase {
			public Failure(object sender) : base(sender) {}
		}
	}
}
