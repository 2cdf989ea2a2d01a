/*
 * Defines a hub message with no arguments, plus nested Success and Failure messages. Only Success
 * carries data: a public RewardData field set by its constructor.
 */
using System;
using Happy.Messages;

namespace Crashers {
	public class CollectDailyQuestCrateMsg : HappyMessageBase {
		public CollectDailyQuestCrateMsg(object sender) : base(sender) {}

		/// <summary>
		/// Follows the same pattern as the other message types. It references each Publish and
		/// Subscribe instantiation on a null hub, with null arguments and empty handlers.
		/// </summary>
		public static void _ForceAoT() {
			HappyMessengerHub hub = null;
			hub.Publish<CollectDailyQuestCrateMsg>(new CollectDailyQuestCrateMsg(null));
			hub.Publish<Success>(new Success(null, null));
			hub.Publish<Failure>(new Failure(null));
			hub.Subscribe<CollectDailyQuestCrateMsg>(_ => { });
			hub.Subscribe<Success>(_ => { });
			hub.Subscribe<Failure>(_ => { });
		}

		public class Success : HappyMessageBase {
			public RewardData Reward;

			public Success(object sender, RewardData reward) : base(sender) {
				Reward = reward;
			}
		}
		public class Failure : HappyMessageBase {
			public Failure(object sender) : base(sender) {}
		}
	}
}
