/*
 * Defines a hub message with no arguments, plus a nested Success carrying a user id string and a
 * nested Failure with no data.
 */
using Happy.Messages;

namespace Crashers {
	public class DeviceAuthenticationMsg : HappyMessageBase {
		public DeviceAuthenticationMsg(object sender) : base(sender) {}

		/// <summary>
		/// Passes string.Empty rather than null for the user id. Like the other arguments, it only
		/// selects the constructor; the hub is null and the handlers are empty.
		/// </summary>
		public static void _ForceAoT() {
			HappyMessengerHub hub = null;
			hub.Publish<DeviceAuthenticationMsg>(new DeviceAuthenticationMsg(null));
			hub.Publish<Success>(new Success(null, string.Empty));
			hub.Publish<Failure>(new Failure(null));
			hub.Subscribe<DeviceAuthenticationMsg>(_ => { });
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
