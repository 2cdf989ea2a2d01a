/*
 * Defines a hub message naming a daily quest by id, plus nested Success and Failure messages.
 * Success repeats the quest id next to the RewardData, so a Success on its own identifies both the
 * quest and its reward.
 */
using System;
using Happy.Messages;

namespace Crashers {
	public class CollectDailyQuestMsg : HappyMessageBase {
		public string DailyQuestId;

		public CollectDailyQuestMsg(object sender, string dailyQuestId) : base(sender) {
			DailyQuestId = dailyQuestId;
		}

		/// <summary>
		/// References the generic Publish and Subscribe calls for the three types through a null
		/// hub. The null arguments only fill each constructor's parameters.
		/// </summary>
		public static void _ForceAoT() {
			HappyMessengerHub hub = null;
			hub.Publish<CollectDailyQuestMsg>(new CollectDailyQuestMsg(null, null));
			hub.Publish<Success>(new Success(null, null, null));
			hub.Publish<Failure>(new Failure(null, null));
			hub.Subscribe<CollectDailyQuestMsg>(_ => { });
			hub.Subscribe<Success>(_ => { });
			hub.Subscribe<Failure>(_ => { });
		}

		public class Success : HappyMessageBase {
			public RewardData Reward;
			public string DailyQuestId;
			public Success(object sender, RewardData reward, string dailyQuestId) : base(sender) {
				Reward = reward;
				DailyQuestId = dailyQuestId;
			}
		}
		public class Failure : HappyMessageBase {
			string Error;
			public Failure(object sender, string error) : base(sender) {
				Error = error;
			}
		}
	}
}
