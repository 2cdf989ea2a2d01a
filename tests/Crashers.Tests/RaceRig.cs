using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using Crashers.GameStates;
using Happy.Messages;
using Zenject;

namespace Crashers.Tests
{
	// The race's pieces as the game wires them: the game booted from its boot scene (Views/Boot.json) on the stand-ins
	// until Tap to Start (the balance data and the new player's account loaded: the Hawk), a race selected as on the zone
	// map (the opponent of the balance data's race, by default the first Light one), then the race's own views loaded as
	// the race loads them (the race HUD UI_Ingame, the crash screen UI_Race, the track RaceTrack_Lanes with its view, not
	// set up: a test that needs it does, and the follow camera PlayerCamera, the main camera with its CameraShaker); the
	// cars made by Car.Factory with their models set up as Car.Setup does (without their views), a track model from
	// TrackModel.Factory.
	// Race logic is ticked by the game's UpdateManager in the fixed step, frames are driven by the Player.
	class RaceRig
	{
		public readonly DiContainer Container;
		public readonly IBalanceDataProvider Balance;
		public readonly UserAccount Account;
		public readonly TrackModel Track;
		public readonly UI_Ingame Hud;
		public readonly TrackView View;

		/// <summary>
		/// Adapts an Action to IFixedTickable so the UpdateManager can run it in the fixed step.
		/// Tick must be set before the ticker is registered, since invoking a null Action throws.
		/// </summary>
		class Ticker : IFixedTickable
		{
			public Action Tick;
			public void FixedTick() { Tick(); }
		}

		public RaceRig(string raceId = "Light_Main1")
		{
			Container = Game.Boot();
			// The balance data and the account are read only after Tap to Start, once the game has
			// loaded them.
			Assert.True(Player.RunUntil(() => Game.At(Container, GameStateId.TapToStart), 30f));

			var assets = Container.Resolve<IAssetProvider>();
			var views = new List<string> { "UI_Ingame", "UI_Race", "RaceTrack_Lanes", "PlayerCamera" };
			Foundation.Task loading = assets.LoadAssetsAsync(views, "RaceRig");
			Assert.True(Player.RunUntil(() => loading.IsCompleted, 5f));
			// The views are instantiated only after all four have loaded.
			views.ForEach(view => assets.Instantiate(view, GetType()));
			Balance = Container.Resolve<IBalanceDataProvider>();
			Account = Container.Resolve<UserAccount>();

			// the race chosen on the zone map (SelectRaceMsg -> SelectRaceCommand -> the server's SelectRace answer)
			var hub = Container.Resolve<IHappyMessengerHub>();
			bool selected = false;
			hub.Subscribe<SelectRaceMsg.Success>(msg => selected = true);
			hub.Publish(new SelectRaceMsg(this, "MainLocation", "Light", raceId));
			// The selection must be answered before the track is built, because the enemy car
			// below is made from the selected race's opponent.
			Assert.True(Player.RunUntil(() => selected, 5f));

			// the track's places, as Track.Setup copies them from the track's view
			Track = Container.Resolve<TrackModel.Factory>().Create();
			Track.SteamLauncherBalanceData = Balance.SteamLauncherBalanceData;
			// The cars start 1200 apart on the z axis, facing each other across the centre at
			// zero. The crash trigger at z -40 lies 560 ahead of the player's start.
			Track.PlayerStartPos = new Vector3(0f, 0f, -600f);
			Track.EnemyStartPos = new Vector3(0f, 0f, 600f);
			Track.PlayerStartRotation = Quaternion.identity;
			Track.EnemyStartRotation = Quaternion.Euler(0f, 180f, 0f);
			Track.TrackCenter = Vector3.zero;
			Track.TriggerCrashStatePos = new Vector3(0f, 0f, -40f);
			Track.PlayerCar = CreateCar(Account.CurrentCar, CarProvider.CarRole.Player);
			Track.EnemyCar = CreateCar(Account.SelectedRaceData.Opponent.CarConfig, CarProvider.CarRole.Enemy);
			// Both cars exist before either is placed, because each takes the other as its
			// opposite car.
			PlaceOnStart(Track.PlayerCar.Model, Track.PlayerStartPos, Track.PlayerStartRotation, Track.EnemyCar.Model);
			PlaceOnStart(Track.EnemyCar.Model, Track.EnemyStartPos, Track.EnemyStartRotation, Track.PlayerCar.Model);
			// The crash values come from the player's weight class only.
			Track.SetupDynamicCrashValues(Track.PlayerCar.Model.WeightClass, Balance.WeightclassBalanceData[Track.PlayerCar.Model.WeightClass.ToString()]);

			Hud = GameObject.Find("UI_Ingame").GetComponent<UI_Ingame>();
			Hud.Setup(Track);
			View = GameObject.Find("RaceTrack_Lanes").GetComponent<TrackView>();
		}

		// as TrackController.SetupPlayerCar / SetupEnemyCar place the cars, with their starting impact force
		void PlaceOnStart(ICarModel_Writeable model, Vector3 position, Quaternion rotation, ICarModel opposite)
		{
			model.Position = position;
			model.CarTransform.rotation = rotation;
			// Direction is read after the rotation is set, so the enemy, turned 180 degrees, faces
			// -z.
			model.Direction = model.CarTransform.forward;
			model.OppositeCarModel = opposite;
			model.StartPosition = position;
			model.TrackCrashPoint = Vector3.zero;
			// The player's starting force comes from its own stats and the enemy's from the
			// account's opponent maximum. For example, a maximum of 2000 with a StartingIF of 0.5
			// gives 1000.
			float maximumImpactForce = model.Role == CarProvider.CarRole.Player ? model.Config.Stats.ImpactForceMaxStatic : Account.CurrentRaceOpponentMaximumIF;
			model.ImpactForce = maximumImpactForce * Balance.WeightclassBalanceData[model.WeightClass.ToString()].StartingIF;
		}

		// as Car.Setup does for a car, without its view
		Car CreateCar(CarConfig config, CarProvider.CarRole role)
		{
			Car car = Container.Resolve<Car.Factory>().Create(config);
			var model = new CarModel(Container.Resolve<Crashers.PowerUps.PowerUpFactory>(), config, role, Account);
			model.WheelsEnabled = true;
			// One new GameObject ("PlayerCar" or "EnemyCar") serves as both the car transform and
			// the body pivot.
			model.CarTransform = model.BodyPivot = new GameObject(role + "Car").transform;
			car.Model = model;
			car.Controller = Container.Resolve<CarController.Factory>().Create(model);
			return car;
		}

		// the action runs in each fixed step, as the track's logic does (UpdateManager.FixedTick)
		public void EveryFixedStep(Action action)
		{
			// Each call registers one more ticker, and nothing here removes it.
			Container.Resolve<IUpdateManager>().RegisterFixedUpdate(new Ticker { Tick = action });
		}
	}
}
