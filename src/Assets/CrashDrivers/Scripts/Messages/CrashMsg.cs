/*
 * Carries the measurements of one crash to the hub: impact forces, launch and gear-shift timing,
 * pedestrian hit timings and several counts. Nested Success returns impact forces and a
 * RaceResultData. Failure hands back the CrashMsg it answers.
 */
using System;
using System.Collections.Generic;
using Happy.Messages;

namespace Crashers {
	public class CrashMsg : HappyMessageBase {
		public float PlayerImpactForce;
		public float EnemyImpactForce;
		public SteamLauncherTiming LaunchTiming;
		public List<GearShiftTiming> GearShiftTimings;
		public List<InteractableHitTiming> PedTimings;
		public float OpponentMaxIF;
		public int SwervesAmount;
		public int ExtraPeds;
		public int AmountOfTouches;
		public int PUPAmount;
		public int CarCount;
		public int UnlockCount;

		/// <summary>
		/// Parameter order differs from field order: extraPeds comes before opponentMaxIF. The
		/// parameters swerves, touches and pupAmount map to SwervesAmount, AmountOfTouches and
		/// PUPAmount. For example, in new CrashMsg(s, 1f, 2f, t, g, p, 3, 4f, 5, 6, 7, 8, 9),
		/// ExtraPeds is 3, OpponentMaxIF is 4 and SwervesAmount is 5.
		/// </summary>
		public CrashMsg(object sender, float playerImpactForce, float enemyImpactForce, SteamLauncherTiming launchTiming, List<GearShiftTiming> gearShiftTimings, List<InteractableHitTiming> pedTimings, int extraPeds, float opponentMaxIF, int swerves, int touches, int pupAmount, int carCount, int unlockCount) : base(sender) {
			PlayerImpactForce = playerImpactForce;
			EnemyImpactForce = enemyImpactForce;
			LaunchTiming = launchTiming;
			GearShiftTimings = gearShiftTimings;
			PedTimings = pedTimings;
			ExtraPeds = extraPeds;
			OpponentMaxIF = opponentMaxIF;
			SwervesAmount = swerves;
			AmountOfTouches = touches;
			PUPAmount = pupAmount;
			CarCount = carCount;
			UnlockCount = unlockCount;
		}

		public static void _ForceAoT() {
			HappyMessengerHub hub = null;
			hub.Publish<CrashMsg>(new CrashMsg(null, 0f, 0f, SteamLauncherTiming.None, null, null, 0, 0f, 0, 0, 0, 0, 0));
			hub.Publish<Success>(new Success(null));
			hub.Publish<Failure>(new Failure(null, null));
			hub.Subscribe<CrashMsg>(_ => { });
			hub.Subscribe<Success>(_ => { });
			hub.Subscribe<Failure>(_ => { });
		}

		public class Success : HappyMessageBase {
			public float OwnImpactForce;
			public float OpponentImpactForce;
			public RaceResultData Rewards;
			/// <summary>
			/// The constructor sets only the sender. The impact forces stay 0 and Rewards stays
			/// null until they are assigned on the instance.
			/// </summary>
			public Success(object sender) : base(sender) {}
		}

		public class Failure : HappyMessageBase {
			public CrashMsg OriginalMsg;
			public Failure(object sender, CrashMsg originalMsg) : base(sender) {
				OriginalMsg = originalMsg;
			}
		}
	}
}
