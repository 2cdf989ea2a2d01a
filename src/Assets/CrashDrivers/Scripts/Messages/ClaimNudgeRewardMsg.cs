/*
 * Defines a hub message carrying a RewardItem, plus nested Success and Failure messages. Success
 * holds a reward claim token string, and Failure holds nothing beyond its sender.
 */
using Happy.Messages;
using AdFresca;

namespace Crashers {
	public class ClaimNudgeRewardMsg : HappyMessageBase {
		public ClaimNudgeRewardMsg(object sender, RewardItem rewardItem) : base(sender) {
			RewardItem = rewardItem;
		}
		public RewardItem RewardItem { get; private set; }

		/// <summary>
		/// References the Publish and Subscribe instantiations for all three message types through
		/// a null hub, using empty handlers and null constructor arguments.
		/// </summary>
		public static void _ForceAoT() {
			HappyMessengerHub hub = null;
			hub.Publish<ClaimNudgeRewardMsg>(new ClaimNudgeRewardMsg(null, null));
			hub.Publish<Success>(new Success(null, null));
			hub.Publish<Failure>(new Failure(null));
			hub.Subscribe<ClaimNudgeRewardMsg>(_ => { });
			hub.Subscribe<Success>(_ => { });
			hub.Subscribe<Failure>(_ => { });
		}

		public class Success : HappyMessageBase {
			public Success(object sender, string rewardClaimToken) : base(sender) {
				RewardClaimToken = rewardClaimToken;
			}
			public string RewardClaimToken { get; private set; }
		}

		public class Failure : HappyMessageBase {
			public Failure(object sender) : base(sender) { }
		}
	}
}
