/*
 * Defines a hub message naming a ladder id, plus nested Success and Failure messages. Success
 * holds a RewardData and an XP count.
 */
using System;
using Happy.Messages;

namespace Crashers {
	public class CollectMysteryCrateMsg : HappyMessageBase {
		public string LadderId;

		public CollectMysteryCrateMsg(object sender, string ladderId) : base(sender) {
			LadderId = ladderId;
		}

		public static void _ForceAoT() {
			HappyMessengerHub hub = null;
			hub.Publish<CollectMysteryCrateMsg>(new CollectMysteryCrateMsg(null, null));
			hub.Publish<Success>(new Success(null, null));
			hub.Publish<Failure>(new Failure(null));
			hub.Subscribe<CollectMysteryCrateMsg>(_ => { });
			hub.Subscribe<Success>(_ => { });
			hub.Subscribe<Failure>(_ => { });
		}

		public class Success : HappyMessageBase {
			/// <summary>
			/// The constructor does not set this, so it stays 0 unless it is assigned after
			/// construction.
			/// </summary>
			public int XPCollected;
			public RewardData RewardData;
			/// <summary>
			/// The parameter has the same name as the field, so this. is needed to assign the field
			/// rather than the parameter to itself.
			/// </summary>
			public Success(object sender, RewardData RewardData) : base(sender) {
				this.RewardData = RewardData;
			}
		}
		public class Failure : HappyMessageBase {
			public Failure(object sender) : base(sender) {}
		}
	}
}
