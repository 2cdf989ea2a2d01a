/*
 * Defines a hub message with no arguments, plus nested Success and Failure messages. Success
 * carries a list of DailyChallengeData and a flag saying whether the challenges have changed.
 * Failure holds no data.
 */
using Happy.Messages;
using System.Collections.Generic;

namespace Crashers {
	public class GetDailyChallengesMsg : HappyMessageBase {
		public GetDailyChallengesMsg(object sender) : base(sender) {}

		public static void _ForceAoT() {
			HappyMessengerHub hub = null;
			hub.Publish<GetDailyChallengesMsg>(new GetDailyChallengesMsg(null));
			hub.Publish<Success>(new Success(null, null, false));
			hub.Publish<Failure>(new Failure(null));
			hub.Subscribe<GetDailyChallengesMsg>(_ => { });
			hub.Subscribe<Success>(_ => { });
			hub.Subscribe<Failure>(_ => { });
		}

		public class Success : HappyMessageBase {
			public List<DailyChallengeData> DailyChallenges;
			/// <summary>
			/// Set from the constructor argument alongside the list; the message does not compute
			/// it from DailyChallenges.
			/// </summary>
			public bool HaveDailyChallengesChanged;

			public Success(object sender, List<DailyChallengeData> dailyChallenges, bool haveDailyChallengesChanged) : base(sender) {
				DailyChallenges = dailyChallenges;
				HaveDailyChallengesChanged = haveDailyChallengesChanged;
			}
		}

		public class Failure : HappyMessageBase {
			public Failure(object sender) : base(sender) {}
		}
	}
}
