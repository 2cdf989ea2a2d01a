/*
 * Defines a hub message with no arguments, plus nested Success and Failure messages. Success
 * reports whether a streak was lost, the current DailyBonusData and a long time-to-next value.
 * Failure carries nothing.
 */
using System;
using Happy.Messages;

namespace Crashers {
	public class DailyBonusUpdateMsg : HappyMessageBase {
		public DailyBonusUpdateMsg(object sender) : base(sender) { }

		public static void _ForceAoT() {
			HappyMessengerHub hub = null;
			hub.Publish<DailyBonusUpdateMsg>(new DailyBonusUpdateMsg(null));
			hub.Publish<Success>(new Success(null, false, null, 0L));
			hub.Publish<Failure>(new Failure(null));
			hub.Subscribe<DailyBonusUpdateMsg>(_ => { });
			hub.Subscribe<Success>(_ => { });
			hub.Subscribe<Failure>(_ => { });
		}

		public class Success : HappyMessageBase {
			/// <summary>
			/// This field is public and writable, unlike StreakLost and DailyBonusData, whose
			/// setters are private. The constructor needs this. to tell it apart from its
			/// same-named parameter.
			/// </summary>
			public long timeToNext;
			public Success(object sender, bool streakLost, DailyBonusData dailyBonusData, long timeToNext) : base(sender) {
				StreakLost = streakLost;
				DailyBonusData = dailyBonusData;
				this.timeToNext = timeToNext;
			}
			public bool StreakLost { get; private set; }
			public DailyBonusData DailyBonusData { get; private set; }

		}
		public class Failure : HappyMessageBase {
			public Failure(object sender) : base(sender) {}
		}
	}
}
