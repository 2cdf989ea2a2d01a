/*
 * Defines a hub message with one flag. Nested Success carries a user id string, and nested Failure
 * holds no data.
 */
using System;
using Happy.Messages;
using GameSparks.Api.Responses;

namespace Crashers {
	public class FacebookConnectMsg : HappyMessageBase {
		public bool errorOnSwitch;
		/// <summary>
		/// The donotswitchOnLogin argument is stored as errorOnSwitch and defaults to true when
		/// omitted. So new FacebookConnectMsg(s) sets errorOnSwitch to true.
		/// </summary>
		public FacebookConnectMsg(object sender, bool donotswitchOnLogin = true) : base(sender) {
			errorOnSwitch = donotswitchOnLogin;
		}

		public static void _ForceAoT() {
			HappyMessengerHub hub = null;
			hub.Publish<FacebookConnectMsg>(new FacebookConnectMsg(null, true));
			hub.Publish<Success>(new Success(null, string.Empty));
			hub.Publish<Failure>(new Failure(null));
			hub.Subscribe<FacebookConnectMsg>(_ => { });
			hub.Subscribe<Success>(_ => { });
			hub.Subscribe<Failure>(_ => { });
		}

		public class Success : HappyMessageBase {
			public string UserId;
			public Success(object sender, string userId) : base(sender) {
				UserId = userId;
			}
		}

		public class Failure : HappyMessageBase {
			public Failure(object sender) : base(sender) {}
		}
	}
}
