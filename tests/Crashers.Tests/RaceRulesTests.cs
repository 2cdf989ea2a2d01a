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
	

		// Driving: five gear shift markers lie ahead; a tap on the HUD shifts gear, timed by the car's (input lag
		// compensated) distance to the next marker: just around it Perfect, a little before (or after) Good, further
		// before Early; a shift adds impact force by its timing (Perfect twice Good, Early none). A car that passes the
		// marker untapped shifts by itself, Late. A gear shift power-up's transmission (the car's Tranny stat) widens the
		// perfect range: at 1 (Eezee Peezee Shift) as wide as the good one; from 2 (Full Auto) the car shifts by itself,
		// Perfect, at the marker.
		[Theory]
		[InlineData(3f, GearShiftTiming.Perfect, 0f)]
		[InlineData(10f, GearShiftTiming.Good, 0f)]
		[InlineData(25f, GearShiftTiming.Early, 0f)]
		[InlineData(-1f, GearShiftTiming.Late, 0f)]
		[InlineData(10f, GearShiftTiming.Perfect, 1f)]
		[InlineData(-1f, GearShiftTiming.Perfect, 2f)]
		public void AGearShiftIsTimedByTheCarsDistanceToTheNextMarker(float tapBeforeMarker, GearShiftTiming expected, float tranny)
		{
			var rig = new RaceRig();
			rig.Track.PlayerCar.Model.Config.Stats.SetBaseValue(StatId.Tranny, tranny);
			var gearShiftSettings = Resources.Load<GearShiftBalanceData>("InteractableSpawnerSettings/GearShiftSettings1");
			rig.Track.ActionMomentHandlerModel.GearShiftConfig = gearShiftSettings;
			rig.Container.Resolve<ActionMomentHandler.Factory>().Create(rig.Track, gearShiftSettings).Setup();
			var gearShifts = rig.Container.Resolve<GearShiftHandler.Factory>().Create(rig.Track.PlayerCar.Model, gearShiftSettings, rig.Track.ActionMomentHandlerModel);
			gearShifts.Setup();
			var hub = rig.Container.Resolve<Happy.Messages.IHappyMessengerHub>();
			var shifts = new List<GearShiftMessageChangedGear>();
			var bonuses = new List<float>();
			hub.Subscribe<GearShiftMessageChangedGear>(shifts.Add);
			hub.Subscribe<ImpactForceBonusMessage>(msg => bonuses.Add(msg.Amount));
			ICarModel_Writeable car = rig.Track.PlayerCar.Model;
			float firstMarker = rig.Track.ActionMomentHandlerModel.NextActionMoment.SpawnPosition.z;
			rig.Track.PlayerCar.Controller.SetStrategy(CarStrategyId.Race);

			bool tapped = false;
			rig.EveryFixedStep(() =>
			{
				rig.Track.PlayerCar.Controller.Update();
				if (!tapped && tapBeforeMarker > 0f && firstMarker - car.CurrentGearShiftPosition <= tapBeforeMarker)
				{
					rig.Hud.TriggerActionMoment();
					tapped = true;
				}
				gearShifts.Update();
			});

			Assert.True(Player.RunUntil(() => shifts.Count > 0, 10f));
			Assert.Equal(expected, shifts[0].Timing);
			Assert.Equal(1, car.EngineGear);
			Assert.Equal(1, rig.Track.ActionMomentHandlerModel.PassedActionMomentsCount);

			float perfectBonus = car.Config.Stats.ImpactForceCalculator.CalculateGearShiftImpactForce(GearShiftTiming.Perfect, 0);
			Assert.True(perfectBonus > 0f);
			if (expected == GearShiftTiming.Perfect) Assert.Equal(new[] { perfectBonus }, bonuses);
			else if (expected == GearShiftTiming.Good) Assert.Equal(new[] { perfectBonus / 2f }, bonuses);
			else Assert.Empty(bonuses);
		}
	

		// Pick-ups on the track: the spawner lays the race's interactables out (Resources InteractableSpawnerSettings/
		// Default) with the given power-up (a Turbo); when the car reaches the pick-up, the interactable controller hits
		// it if the car is in its lane, else misses it; the hit Turbo goes to the car, whose impact force rises at once
		// by the Turbo's share (here an additive 15% of its impact force: PickUpTurbo).
		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void APickUpIsHitInItsLaneAndItsHitAddsImpactForce(bool inThePickUpsLane)
		{
			var rig = PickUpTurbo(new RaceRig());
			ICarModel_Writeable car = rig.Track.PlayerCar.Model;
			var laneAnimation = new CarTimingData { CarMaxSpeed = Car.CAR_MAX_SPEED, MoveToLaneTime = 0.3f, OutOfControlTimeOnLaneTime = 0.2f, MoveToCenterTime = 0.3f };
			List<InteractableData> layout = rig.Container.Resolve<IInteractableSpawner>().CreateSpawnList(
				Resources.Load<InteractableSpawnData>("InteractableSpawnerSettings/Default"), laneAnimation, new List<PowerUpInfo> { new PowerUpInfo { Id = "Turbo" } });
			InteractableData turbo = layout.Find(interactable => interactable.Type == InteractableType.Turbo);
			Assert.NotNull(turbo);
			IInteractableController interactables = rig.Container.Resolve<IInteractableControllerFactory>().Create(rig.Track.InteractableModel);
			interactables.SpawnInteractables(layout, car.Config);
			var hub = rig.Container.Resolve<Happy.Messages.IHappyMessengerHub>();
			var turboHits = new List<InteractableHitTiming>();
			hub.Subscribe<InteractableHitMessage>(msg => { if (msg.Interactable == turbo) turboHits.Add(msg.HitTiming); });
			hub.Publish(new FinishCarPornMessage(this));
			rig.Track.PlayerCar.Controller.SetStrategy(CarStrategyId.Race);

			// the car drives in the pick-up's lane or in the other one (as the lane animation leaves it, out on its side)
			float laneX = inThePickUpsLane ? turbo.PositionOffsetToSide : -turbo.PositionOffsetToSide;
			const float carWidth = 2f;
			float impactForceBefore = 0f, impactForceAfter = 0f;
			rig.EveryFixedStep(() =>
			{
				rig.Track.PlayerCar.Controller.Update();
				if (turboHits.Count > 0) return;
				impactForceBefore = car.ImpactForceTotal;
				interactables.Update(rig.Track, laneX, carWidth, CarLaneState.Out, car.Config);
				impactForceAfter = car.ImpactForceTotal;
			});

			Assert.True(Player.RunUntil(() => turboHits.Count > 0, 15f));
			Assert.True(car.Position.z >= rig.Track.PlayerStartPos.z + turbo.PositionOffsetAlongTrack);
			if (inThePickUpsLane)
			{
				Assert.Equal(new[] { InteractableHitTiming.Perfect }, turboHits);
				Assert.Equal(new[] { "Turbo" }, car.ActivePowerUps.ConvertAll(powerUp => powerUp.Id));
				Assert.Equal(impactForceBefore * 1.15f, impactForceAfter, 2);
			}
			else
			{
				Assert.Equal(new[] { InteractableHitTiming.Missed }, turboHits);
				Assert.Empty(car.ActivePowerUps);
				Assert.Equal(impactForceBefore, impactForceAfter);
			}
		}
	

		// A pedestrian reached: the car runs it over Perfect with it near the car's middle (a car settled in its lane is
		// dead on), Good with it further aside but within half the car's width (wider while the car moves out), else
		// misses it.
		[Theory]
		[InlineData(CarLaneState.Out, 1.5f, InteractableHitTiming.Perfect)]
		[InlineData(CarLaneState.MovingOut, 0.3f, InteractableHitTiming.Good)]
		[InlineData(CarLaneState.In, -0.5f, InteractableHitTiming.Missed)]
		public void APedestrianIsHitByHowTheCarReachesIt(CarLaneState laneState, float carX, InteractableHitTiming expected)
		{
			var rig = new RaceRig();
			ICarModel_Writeable car = rig.Track.PlayerCar.Model;
			IInteractableController interactables = rig.Container.Resolve<IInteractableControllerFactory>().Create(rig.Track.InteractableModel);
			var pedestrian = new InteractableData { Type = InteractableType.Pedestrian, PositionOffsetAlongTrack = 100f, PositionOffsetToSide = 1.5f };
			interactables.SpawnInteractables(new List<InteractableData> { pedestrian }, car.Config);

			car.Position = rig.Track.PlayerStartPos + new Vector3(carX, 0f, 100f);
			interactables.Update(rig.Track, carX, 2f, laneState, car.Config);

			Assert.Equal(expected, pedestrian.HitTiming);
		}

		// A Turbo whose effect is an additive stat mod of 15% (the balance data's lasts two seconds): on the car, it turns into
		// that share of the impact force the car has (PowerUpStatusEffect.Apply).
		static RaceRig PickUpTurbo(RaceRig rig)
		{
			rig.Balance.PowerUps["Turbo"].PowerUpEffects[0].StatMods[0] = new StatMod(StatId.ImpactForce, StatModType.Additive, 0.15f);
			return rig;
		}

		// A power-up on the car: the Turbo picked up (CarModel.AddActivePowerUp, as the race does on a hit) raises the
		// car's impact force by 15% for its two seconds (PickUpTurbo), then its effect ends and it leaves the car.
		[Fact]
		public void TheTurboRaisesTheImpactForceForItsDurationThenLeavesTheCar()
		{
			var rig = PickUpTurbo(new RaceRig());
			ICarModel_Writeable car = rig.Track.PlayerCar.Model;
			var activated = new List<string>();
			var deactivated = new List<string>();
			car.OnPowerupActivated += powerUp => activated.Add(powerUp.Id);
			car.OnPowerupDeActivated += powerUp => deactivated.Add(powerUp.Id);
			rig.EveryFixedStep(() => rig.Track.PlayerCar.Controller.Update());
			float impactForce = car.ImpactForceTotal;
			Assert.True(impactForce > 0f);

			car.AddActivePowerUp("Turbo");

			Assert.Equal(new[] { "Turbo" }, activated);
			Assert.Equal(impactForce * 1.15f, car.ImpactForceTotal, 2);
			Player.Run(1.9f);
			Assert.Equal(impactForce * 1.15f, car.ImpactForceTotal, 2);
			Assert.Single(car.ActivePowerUps);

			Player.Run(0.2f);
			Assert.Equal(impactForce, car.ImpactForceTotal, 2);
			Assert.Empty(car.ActivePowerUps);
			Assert.Equal(new[] { "Turbo" }, deactivated);
		}
	

		// The crash: entering it, the track's view takes the initial crash moment, where the winner is decided by the
		// impact force: the player wins with at least the opponent's (its own rounded), else the opponent wins; the crash
		// screen shows it.
		[Theory]
		[InlineData(0f, true)]
		[InlineData(-0.4f, true)]
		[InlineData(-0.6f, false)]
		public void TheCrashIsWonByTheCarWithTheGreaterImpactForce(float playerAdvantage, bool playerWins)
		{
			var rig = new RaceRig();
			ICarModel_Writeable player = rig.Track.PlayerCar.Model, opponent = rig.Track.EnemyCar.Model;
			Assert.True(opponent.ImpactForceTotal > 0f);
			player.ImpactForce = opponent.ImpactForceTotal + playerAdvantage;
			var decided = new List<bool>();
			rig.Track.OnInitialCrashFinished += (won, intensity) => decided.Add(won);
			UI_Race crashScreen = GameObject.Find("UI_Race").GetComponent<UI_Race>();
			rig.View.Setup(rig.Track);

			// as the crash state enters: the track's strategies switch to the crash, the crash screen is set up and shown
			rig.Track.RaceStateChanged(RaceStateId.Crash);
			crashScreen.Setup(rig.Track);
			crashScreen.ShowCrash();
			Player.Run(0.5f);

			Assert.Equal(new[] { playerWins }, decided);
			Assert.Equal(playerWins, player.IsWinner);
			Assert.Equal(!playerWins, opponent.IsWinner);
			Assert.Equal(playerWins, crashScreen.PlayerWon);
		}


		// The result: the server's Crash answer becomes the race's result; the player won if the impact force sent was at
		// least the opponent's, a tie included.
		[Fact]
		public void TheCrashAnswerMakesATieOfImpactForcesAWin()
		{
			var rig = new RaceRig();
			var hub = rig.Container.Resolve<Happy.Messages.IHappyMessengerHub>();
			var answers = new List<CrashMsg.Success>();
			hub.Subscribe<CrashMsg.Success>(answers.Add);
			hub.Publish(new CrashMsg(this, 1200f, 1200f, SteamLauncherTiming.Perfect, new List<GearShiftTiming>(),
				new List<InteractableHitTiming>(), 0, 1200f, 0, 0, 0, 1, 1));
			Assert.True(Player.RunUntil(() => answers.Count > 0, 5f));

			Assert.Same(rig.Account.LastRaceResult, answers[0].Rewards);
			Assert.True(rig.Account.LastRaceResult.PlayerIsWinner);
		}
	}
}
