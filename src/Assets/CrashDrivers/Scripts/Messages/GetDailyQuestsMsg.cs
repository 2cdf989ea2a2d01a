/*
 * Defines a hub message with no arguments, plus nested Success and Failure messages. Success
 * carries a list of DailyQuestData and a changed flag, and Failure holds no data. Its shape
 * matches the daily challenges message.
 */
using Happy.Messages;
using System.Collections.Generic;

namespace Crashers {
	public class GetDailyQuestsMsg : HappyMessageBase {
		public GetDailyQuestsMsg(object sender) : base(sender) {}

		public static void _ForceAoT() {
			HappyMessengerHub hub = null;
			hub.Publish<GetDailyQuestsMsg>(new GetDailyQuestsMsg(null));
			hub.Publish<Success>(new Success(null, null, false));
			hub.Publish<Failure>(new Failure(null));
			hub.Subscribe<GetDailyQuestsMsg>(_ => { });
			hub.Subscribe<Success>(_ => { });
			hub.Subscribe<Failure>(_ => { });
		}

		public class Success : HappyMessageBase {
			public List<DailyQuestData> DailyQuests;
			public bool HaveDailyQuestsChanged;

			/// <summary>
			/// Stores the list reference as given, so a null list from the publisher reaches
			/// subscribers as null.
			/// </summary>
			public Success(object sender, List<DailyQuestData> dailyQuests, bool haveDailyQuestsChanged) : base(sender) {
				DailyQuests = dailyQuests;
				HaveDailyQuestsChanged = haveDailyQuestsChanged;
			}
		}
		public class Failure : HappyMessageBase {
			public Failure(object sender) : base(sender) {}
		}
	}
}
