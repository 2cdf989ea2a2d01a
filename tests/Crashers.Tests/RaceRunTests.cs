using System.Collections.Generic;
using System.Linq;
using GameSparks.StandIn;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Crashers.Tests
{
	// The race as the game runs it, played on the phone (RaceRun: a returning player enters a race from the zone map).
	public class RaceRunTests
	{
		// Part 1: the intro plays as long as its animation, and a tap on the skip button cuts it short; the count down runs
		// while the gas pedal is held and let go, the launch is judged; in the drive a lane button moves the car out to its lane, and a
		// tap on the gear shift button in the marker's perfect range is judged Perfect and raises the impact force; the
		// cars reach the crash.
		[Fact]
		public void ARaceFromTheZoneMapIsDrivenOnThePhoneFromTheIntroToTheCrash()
		{
			var run = new RaceRun();
			var launches = new List<SteamLauncherTiming>();
			UI_Ingame.Instance.OnSteamLauncherLaunched += launches.Add;
			var shifts = new List<GearShiftMessageChangedGear>();
			run.Hub.Subscribe<GearShiftMessageChangedGear>(shifts.Add);
			Assert.Contains("== UI_Ingame ==", Phone.Screen());
			// After one second the intro is still playing.
			Player.Run(1f);
			Assert.True(run.At(RaceStateId.CarPorn));
			Assert.True(Phone.Tap("SkipButton"));
			// After the skip, the count down follows within half a second.
			Assert.True(Player.RunUntil(() => run.At(RaceStateId.CountDown), 0.5f));

			run.Launch();

			Assert.True(run.IntroPlayed);
			Assert.Equal(new[] { SteamLauncherTiming.Perfect }, launches);
			// Four lights go off (three plus the green), though Launch waits only for three.
			Assert.Equal(new[] { "light", "light", "light", "light" }, run.Lights);
			// The car starts in the centre. After the tap, 0.4 seconds is enough to reach the
			// right lane at x 2.5 to 3.
			Assert.Equal(0f, run.PlayerCar.position.x, 2);
			Assert.True(Phone.Tap("BTN_SteerRight"));
			Player.Run(0.4f);
			Assert.InRange(run.PlayerCar.position.x, 2.5f, 3f);

			float impactForce = UI_Ingame.Instance.PlayerImpactForce;
			run.ShiftAtTheNextMarker();
			// One frame lets the shift register.
			Player.Frame();
			Assert.Equal(GearShiftTiming.Perfect, shifts.Single().Timing);
			// A Perfect shift raises the HUD's force by more than 100.
			Assert.True(UI_Ingame.Instance.PlayerImpactForce > impactForce + 100f);

			Assert.True(Player.RunUntil(() => run.At(RaceStateId.Crash), 20f));
			// All five markers are passed by the crash, though only one was tapped.
			Assert.Equal(5, shifts.Count);
		}

		// Part 2: pedestrians stand in the lanes as the spawn data lays them out; the car swerving into the lane of the
		// first pedestrian (a swipe, with the developer setting for swipes on) runs it over, a Perfect hit: the HUD splashes
		// blood and shows the cash reward over it, and the crash sends each pedestrian's hit to the server (its answer's
		// PedBonus is the reward). The power-ups equipped on the account act on the car, one a category: the Turbo adds 15%
		// to the car's base impact force and its flames burn at both exhausts; the Plasmaficator takes out the pedestrian
		// standing aside, its beam aimed at it; the Twitch Switcher halves the lane change and flashes as the car swerves.
		[Fact]
		public void APedestrianRunOverIsAHitSentWithTheCrashAndTheEquippedPowerUpsActOnTheCar()
		{
			var run = new RaceRun(account: RaceRun.ReturningPlayer(powerItems: "[{\"Id\": \"Turbo\", \"Charges\": 3, \"Type\": \"PowerUp\"}, "
				+ "{\"Id\": \"Plasmaficator\", \"Charges\": 3, \"Type\": \"PowerUp\"}, {\"Id\": \"TwitchSwitcher\", \"Charges\": 3, \"Type\": \"PowerUp\"}]",
				equipped: "{\"C1\": \"Turbo\", \"C2\": \"Plasmaficator\", \"C3\": \"TwitchSwitcher\"}"), swipeGestures: true);
			InteractableData pedestrian = null;
			// Only the first pedestrian announced as next is kept; ?? preserves a value already
			// set.
			run.Hub.Subscribe<InteractableIsNextMessage>(msg => pedestrian = pedestrian ?? (msg.Interactable.Type == InteractableType.Pedestrian ? msg.Interactable : null));
			var hits = new List<InteractableHitMessage>();
			run.Hub.Subscribe<InteractableHitMessage>(hits.Add);
			int splashes = 0, rewards = 0;
			UI_Ingame.Instance.OnPedestrianHit += () => splashes++;
			UI_Ingame.Instance.OnPedestrianCashReward += position => rewards++;

			run.Launch();
			CarView car = GameObject.Find("Player").GetComponent<CarView>();
			Car player = run.Container.Resolve<CarProvider>().GetCar(CarProvider.CarRole.Player);
			// 1150 is a base of 1000 with the Turbo's 15% added.
			Assert.Equal(1150f, player.Model.Config.Stats.BaseIF);
			// 0.15 is half of a 0.3 lane move, from the Twitch Switcher.
			Assert.Equal(0.15f, player.Timing.MoveToLaneTime, 3);
			foreach (EffectLocationRig.EffectLocation exhaust in new[] { EffectLocationRig.EffectLocation.Exhaust1, EffectLocationRig.EffectLocation.Exhaust2 })
			{
				Happy.EffectSystem.Effect flames = car.EffectLocationRig.GetEffectAtPos("CR_FX_Pfx_BoostLoop_Exhaust_Small", exhaust);
				Assert.True(flames.IsPlaying);
				Assert.Same(car.EffectLocationRig.GetLocationTransform(exhaust), flames.transform.parent);
			}

			// swipe into the pedestrian's lane where its bracket starts
			Assert.True(Player.RunUntil(() => pedestrian != null, 10f));
			// The 600 measures the pivot's z from the start line at z -600, as offsets along the
			// track are.
			Assert.True(Player.RunUntil(() => run.PlayerCar.position.z + 600f >= pedestrian.BracketPositionOffsetAlongTrack, 10f));
			// The swipe goes to the pedestrian's side, by the sign of its offset.
			Assert.True(Phone.Swipe(pedestrian.PositionOffsetToSide > 0 ? "right" : "left"));
			Player.Frame();
			Assert.True(car.EffectLocationRig.GetEffectAtPos("CR_FX_Pfx_Ped_TwitchSwitcher", EffectLocationRig.EffectLocation.Engine).IsPlaying);
			Assert.True(Player.RunUntil(() => hits.Any(hit => hit.Interactable == pedestrian), 5f));

			Assert.Equal(InteractableHitTiming.Perfect, hits.Single(hit => hit.Interactable == pedestrian).HitTiming);
			Assert.True(Player.RunUntil(() => Server.Sent("Crash").Any(), 30f));
			GameSparks.Core.GSData crash = Server.Sent("Crash").Single();
			int runOver = hits.Count(hit => hit.InteractableType == InteractableType.Pedestrian && hit.HitTiming == InteractableHitTiming.Perfect);
			// Splashes, cash rewards and Perfect PedTimings each equal the number of pedestrians
			// run over.
			Assert.Equal(new[] { runOver, runOver, runOver }, new[] { splashes, rewards, crash.GetStringList("PedTimings").Count(timing => timing == "Perfect") });
			// Exactly one EmptyPedestrian is hit, the one standing aside.
			InteractableData aside = hits.Single(hit => hit.InteractableType == InteractableType.EmptyPedestrian).Interactable;
			Assert.Equal(InteractableHitTiming.Perfect, aside.HitTiming);
			Assert.True(aside.ShotAt && aside.RepId != -1);
			Assert.Equal(1, crash.GetInt("ExtraPeds"));
		}

		// Part 3: the cars crash, the winner is the car with the greater impact force, the crash screen gives way to
		// the result screen with the rewards of the server's Crash answer, and the account is updated from it; a lost
		// race can be raced again.
		[Fact]
		public void TheCrashEndsOnTheResultScreenWithTheServersRewardsAndALostRaceIsRacedAgain()
		{
			var run = new RaceRun();
			run.Launch();
			for (int i = 0; i < 5; i++)
			{
				run.ShiftAtTheNextMarker();
			}
			Assert.True(Player.RunUntil(() => run.At(RaceStateId.Crash), 20f));
			Assert.True(Player.RunUntil(() => run.At(RaceStateId.Result), 30f));

			Assert.Single(Server.Sent("Crash"));
			Assert.True(run.Account.LastRaceResult.PlayerIsWinner);
			Assert.Equal(675, run.Account.Currency.SoftCurrency);
			Assert.Equal(40, run.Account.ExperienceData.Experience);
			Assert.Equal(1, run.Account.Materials["Material1Common"].Amount);
			Player.Run(5f);
			string screen = Phone.Screen();
			Assert.Contains("== UI_Victory ==", screen);
			// These two lines make 150 of the total 175.
			Assert.Contains("\"Victory Bonus\"\n  \"125\"", screen);
			Assert.Contains("\"Launch Bonus\"\n  \"25\"", screen);
			Assert.Contains("\"Total\"\n  \"175\"", screen);
			// After a win, Race again is not interactable.
			Assert.Contains("[ReRace] \"Race again\" (not interactable)", screen);

			// a lost race: the result offers the race again, which restarts it
			run = new RaceRun();
			run.Launch();
			Assert.True(Player.RunUntil(() => run.At(RaceStateId.Result), 60f));
			Assert.False(run.Account.LastRaceResult.PlayerIsWinner);
			Assert.True(Player.RunUntil(() => Phone.Tap("ReRace"), 10f));
			Assert.True(Player.RunUntil(() => run.At(RaceStateId.CarPorn), 30f));
			Assert.True(run.Account.IsRaceRestart);
		}

		// Part 3, a boss race: after the rewards are counted the boss's reward is shown and collected into the account,
		// then the boss's offer, one of the shop's packs for a while, which the player may decline.
		[Fact]
		public void ABossRaceEndsWithTheBossRewardCollectedAndTheBossOffer()
		{
			var run = new RaceRun();
			string crash = Game.Answer("Events", "Crash");
			// Boss reward and offer are spliced into the stock Crash answer after
			// EquippedPowerups.
			Server.SetAnswer("Crash", crash.Replace("\"EquippedPowerups\": {}", "\"EquippedPowerups\": {}, \"BossReward\": {\"Currency\": "
				+ "{\"SoftCurrency\": 1000, \"HardCurrency\": 0}}, \"BossOffer\": {\"OfferId\": \"CRATE_BIG\", \"StartTime\": 0, \"EndTime\": 4.1E+12}"));
			run.Launch();
			for (int i = 0; i < 5; i++)
			{
				run.ShiftAtTheNextMarker();
			}
			Assert.True(Player.RunUntil(() => run.At(RaceStateId.Result), 40f));

			Assert.True(Player.RunUntil(() => Phone.Screen().Contains("== UI_Popup_Rewards =="), 10f));
			Assert.True(Phone.Tap("UI_Popup_Rewards/Button0"));
			Assert.True(Player.RunUntil(() => Phone.Screen().Contains("== UI_Popup_BossSpecial =="), 10f));
			Assert.Equal(675, run.Account.Currency.SoftCurrency);
			Assert.Contains("\"Boss offer\"", Phone.Screen());
			Assert.Contains("cash for only", Phone.Screen());
			Assert.True(Phone.Tap("UI_Popup_BossSpecial/Button0"));
			Player.Run(1f);
			Assert.DoesNotContain("UI_Popup_BossSpecial", Phone.Screen());
			// Declining the offer buys nothing.
			Assert.Empty(Server.Sent("PurchaseIAPItem"));
		}
	}
}
