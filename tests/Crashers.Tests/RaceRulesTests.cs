using System.Collections.Generic;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Crashers.Tests
{
	public class RaceRulesTests
	{
		// The count down: the first press on the gas starts the lights (three, two, one, go); the launcher fills while
		// the gas is held and cools down when released; at go the needle's place decides the launch: in the perfect
		// range Perfect, in the good range Good, else Missed, and the launch adds impact force by its timing.
		[Theory]
		[InlineData(0.74f, SteamLauncherTiming.Perfect)]
		[InlineData(0.6f, SteamLauncherTiming.Good)]
		[InlineData(0.3f, SteamLauncherTiming.Missed)]
		public void TheLaunchIsTimedByTheLauncherNeedleAtGo(float needle, SteamLauncherTiming expected)
		{
			var rig = new RaceRig();
			var strategy = rig.Container.Resolve<TrackControllerStrategyFactory>().Create(null, RaceStateId.CountDown, rig.Track);
			var launches = new List<SteamLauncherTiming>();
			rig.Hud.OnSteamLauncherLaunched += launches.Add;
			float impactForceBefore = rig.Track.PlayerCar.Model.ImpactForceTotal;
			strategy.Activate();

			// the player keeps the needle at its mark with the gas pedal of the HUD until the launch
			bool pressed = false;
			rig.EveryFixedStep(() =>
			{
				if (!pressed && rig.Hud.SteamLauncherValue < needle) { rig.Hud.PressSteam(); pressed = true; }
				else if (pressed && rig.Hud.SteamLauncherValue >= needle) { rig.Hud.ReleaseSteam(); pressed = false; }
				strategy.Update(Time.deltaTime);
			});

			Assert.True(Player.RunUntil(() => launches.Count > 0, 6f));
			Assert.Equal(new[] { expected }, launches);
			Assert.Equal(expected, rig.Track.SteamLauncherTiming);
			Assert.Equal(4, rig.Track.CurrentLightCountdownIndex);

			float bonus = rig.Track.PlayerCar.Model.ImpactForceTotal - impactForceBefore;
			if (expected == SteamLauncherTiming.Missed) Assert.Equal(0f, bonus);
			else Assert.True(bonus > 0f);
		}
	}
}
