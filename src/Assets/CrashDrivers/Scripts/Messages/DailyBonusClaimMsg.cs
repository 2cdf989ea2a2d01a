/*
 * Defines a hub message with no arguments, plus a nested Success carrying the RewardData and a
 * nested Failure with no data.
 */
using Happy.Messages;

namespace Crashers {
	public class DailyBonusClaimMsg : HappyMessageBase {
		public DailyBonusClaimMsg(object sender) : base(sender) {}

		public static void _ForceAoT() {
			HappyMessengerHub hub = null;
			hub.Publish<DailyBonusClaimMsg>(new DailyBonusClaimMsg(null));
			hub.Publish<Success>(new Success(null, null));
			hub.Publish<Failure>(new Failure(null));
			hub.Subscribe<DailyBonusClaimMsg>(_ => { });
			hub.Subscribe<Success>(_ => { });
			hub.Subscribe<Failure>(_ => { });
		}

		public class Success : HappyMessageBase {
			public Success(object sender, RewardData reward) : base(sender) {
				Reward = reward;
			}
			/// <summary>
			/// The setter is private, so the reward is fixed once the constructor has run.
			/// </summary>
			public RewardData Reward { get; private set; }
		}
		public class Failure : HappyMessageBase {
			public Failure(object sender) : base(sender) {}
		}
	}
}
