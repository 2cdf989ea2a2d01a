/*
 * Runs a race on the track by wiring cars, action moments, gear shifting and interactables to a
 * shared TrackModel and advancing them each frame. Setup must run once before anything else. It
 * creates the handlers that Update and Dispose use and places both cars on their start poses.
 * SetActiveStrategy switches the race phase: it replaces the track strategy and pushes the
 * matching car strategy to both cars. Update needs a strategy to be set before its first call.
 * Crash completion is written back to the user account through a model event, which Dispose
 * unhooks.
 */
using Zenject;
using System;
using System.Collections.Generic;
using UnityEngine;
using Happy.Messages;

namespace Crashers
{
	public class TrackController : IDisposable
	{
		// These Members will bes set by constructor injection Don't set them manually
		private IDevSettings DevSettings;
		private TrackModel TrackModel;
		private CarProvider CarProvider;
		private IInteractableController InteractableController;
		private IInteractableSpawner InteractableSpawner;
		private IBalanceDataProvider BalanceDataProvider;
		private IAssetProvider AssetProvider;
		private TrackControllerStrategyFactory TrackStrategyFactory;
		private ITimeProvider TimeProvider;
		private ITrackControllerStrategy ActiveStrategy;
		private HappyMessageSubscriptionToken InteractableHitSubscription;
		private ActionMomentHandler.Factory ActionMomentHandlerFactory;
		private ActionMomentHandler ActionMomentHandler;
		private GearShiftHandler GearShiftHandler;
		private GearShiftHandler.Factory GearShiftHandlerFactory;
		private UserAccount UserAccount;

		public class Factory : Factory<TrackModel, TrackController> { }

		public TrackController(
			TrackModel trackModel,
			TrackControllerStrategyFactory strategyFactory,
			ITimeProvider timeProvider,
			CarProvider carProvider,
			IAssetProvider assetProvider,
			UserAccount userAccount,
			IInteractableControllerFactory interactableControllerFactory,
			IInteractableSpawner interactableSpawner,
			IBalanceDataProvider balanceDataProvider,
			IDevSettings devSettings,
			ActionMomentHandler.Factory actionMomentFactory,
			GearShiftHandler.Factory gearShiftHandlerFactory,
			IHappyMessengerHub messageHub
		)
		{
			UserAccount = userAccount;
			DevSettings = devSettings;
			TimeProvider = timeProvider;
			TrackStrategyFactory = strategyFactory;
			TrackModel = trackModel;
			CarProvider = carProvider;
			AssetProvider = assetProvider;
			// The interactable controller is built from the model's InteractableModel, so the
			// model must be fully constructed before this controller.
			InteractableController = CreateInteractableController(interactableControllerFactory, trackModel);
			InteractableSpawner = interactableSpawner;
			BalanceDataProvider = balanceDataProvider;
			ActionMomentHandlerFactory = actionMomentFactory;
			GearShiftHandlerFactory = gearShiftHandlerFactory;
		}

		/// <summary>
		/// The order matters. Cars must be on the model before interactables spawn from the
		/// player's timing and before each car links to its opponent. The gear-shift handler also
		/// needs the player car's model.
		/// </summary>
		public void Setup()
		{
			SetupActionMoments();
			AddCarsToTrack();
			SpawnInteractables();
			SetupPlayerCar();
			SetupEnemyCar();
			SetupGearShiftHandler();
			ConnectEvents();
		}

		private void ConnectEvents()
		{
			TrackModel.OnCrashCompleted += CrashFinished;
		}

		private void DisconnectEvents()
		{
			TrackModel.OnCrashCompleted -= CrashFinished;
		}

		/// <summary>
		/// Only valid after Setup, which creates both handlers.
		/// </summary>
		public void Dispose()
		{
			ActionMomentHandler.Dispose();
			GearShiftHandler.Dispose();
			DisconnectEvents();
		}

		private IInteractableController CreateInteractableController(IInteractableControllerFactory factory, TrackModel model)
		{
			IInteractableController interactableController = factory.Create(model.InteractableModel);
			return interactableController;
		}

		private void AddCarsToTrack()
		{
			TrackModel.PlayerCar = CarProvider.GetCar(CarProvider.CarRole.Player);
			TrackModel.EnemyCar = CarProvider.GetCar(CarProvider.CarRole.Enemy);
		}

		private void SetupPlayerCar()
		{
			ICarModel_Writeable model = TrackModel.PlayerCar.Model;
			model.Position = TrackModel.PlayerStartPos;
			model.CarTransform.rotation = TrackModel.PlayerStartRotation;
			model.Direction = TrackModel.PlayerCar.Model.CarTransform.forward;
			model.OppositeCarModel = TrackModel.EnemyCar.Model;
			model.StartPosition = TrackModel.PlayerStartPos;
			model.TrackCrashPoint = Vector3.zero;
			model.Config = UserAccount.CurrentCar;
			// The starting impact force is the car's static maximum scaled by the weight class's
			// StartingIF, e.g. 200 × 0.25 = 50.
			model.ImpactForce = UserAccount.CurrentCar.Stats.ImpactForceMaxStatic * BalanceDataProvider.WeightclassBalanceData[model.WeightClass.ToString()].StartingIF;

			TrackModel.PlayerCar.View.LoadEffects();
		}

		private void SetupEnemyCar()
		{
			ICarModel_Writeable model = TrackModel.EnemyCar.Model;
			model.Position = TrackModel.EnemyStartPos;
			model.CarTransform.rotation = TrackModel.EnemyStartRotation;
			model.Direction = TrackModel.EnemyCar.Model.CarTransform.forward;
			model.OppositeCarModel = TrackModel.PlayerCar.Model;
			model.StartPosition = TrackModel.EnemyStartPos;
			model.TrackCrashPoint = Vector3.zero;
			// The enemy uses the account's current opponent maximum in place of car stats, scaled
			// by the same StartingIF lookup.
			model.ImpactForce = UserAccount.CurrentRaceOpponentMaximumIF * BalanceDataProvider.WeightclassBalanceData[model.WeightClass.ToString()].StartingIF;

			// The AI is enabled last, after the enemy model has its pose and opponent set.
			TrackModel.EnemyCar.SetupAndEnableAI(TrackModel, TrackModel.PlayerCar.Model);
		}

		private void SetupActionMoments()
		{
			ActionMomentHandler = ActionMomentHandlerFactory.Create(TrackModel, BalanceDataProvider.GearShiftBalanceData);
			ActionMomentHandler.Setup();
			ActionMomentHandler.InstantiateAndDeactivate(AssetProvider);
		}

		private void SpawnInteractables()
		{
			// With pedestrians disabled in dev settings, no interactables spawn at all. Otherwise
			// the spawner is given an empty power-up history.
			if (DevSettings.PedestriansEnabled)
			{
				CarTimingData timingData = TrackModel.PlayerCar.Timing;
				InteractableSpawnData spawnData = BalanceDataProvider.InteractableBalanceData.SpawnData;
				var powerUpHistory = new List<PowerUpInfo>();

				List<InteractableData> spawnList = InteractableSpawner.CreateSpawnList(spawnData, timingData, powerUpHistory);
				InteractableController.SpawnInteractables(spawnList, TrackModel.PlayerCar.Model.Config);
			}
		}

		public void SetActiveStrategy(RaceStateId id)
		{
			// The previous strategy is deactivated before its replacement is created. On the first
			// call there is nothing to deactivate.
			if (ActiveStrategy != null)
			{
				ActiveStrategy.Deactivate();
			}

			ActiveStrategy = TrackStrategyFactory.Create(ActionMomentHandler, id, TrackModel);

			// Unmapped race states throw here. By that point the new track strategy has already
			// been created, but the cars have not been switched.
			CarStrategyId strategyId = ConvertRaceStrategyToCarStrategyId(id);
			TrackModel.PlayerCar.Controller.SetStrategy(strategyId);
			TrackModel.EnemyCar.Controller.SetStrategy(strategyId);

			// The model is told about the new state before the strategy activates.
			TrackModel.RaceStateChanged(ActiveStrategy.Id);
			ActiveStrategy.Activate();
		}

		private void SetupGearShiftHandler()
		{
			GearShiftHandler = GearShiftHandlerFactory.Create(TrackModel.PlayerCar.Model, BalanceDataProvider.GearShiftBalanceData, TrackModel.ActionMomentHandlerModel);
			GearShiftHandler.Setup();
		}

		private CarStrategyId ConvertRaceStrategyToCarStrategyId(RaceStateId id)
		{
			switch (id)
			{
				case RaceStateId.CarPorn: return CarStrategyId.CarPorn;
				case RaceStateId.CountDown: return CarStrategyId.CountDown;
				case RaceStateId.Drive: return CarStrategyId.Race;
				case RaceStateId.Crash: return CarStrategyId.Crash;
				default: throw new NotImplementedException("Unknown Strategy for Convert : " + id);
			}
		}

		private void CrashFinished()
		{
			// Reading DynamicCrashValues refreshes both impact forces before the intensity is
			// stored.
			UserAccount.LastCrashIntensity = TrackModel.DynamicCrashValues.CrashIntensity;
		}

		public void SetUpRaceUI(UI_Race raceUI)
		{
			raceUI.Setup(TrackModel);
		}

		/// <summary>
		/// The track strategy runs first. The model then copies the gear-shift timing before the
		/// gear-shift handler updates in this frame.
		/// </summary>
		public void Update()
		{
			UpdateStrategy();
			UpdateTrackModel();
			UpdateCars();
			UpdateInteractables();
			UpdateGearShiftHandler();
			ActionMomentHandler.Update();
		}

		private void UpdateGearShiftHandler()
		{
			GearShiftHandler.Update();
		}

		private void UpdateStrategy()
		{
			ActiveStrategy.Update(TimeProvider.DeltaTime);
		}

		private void UpdateTrackModel()
		{
			TrackModel.CurrentActionMomentTiming = GearShiftHandler.CurrentGearShiftTiming;
		}

		private void UpdateCars()
		{
			TrackModel.PlayerCar.Update();
			TrackModel.EnemyCar.Update();
		}

		private void UpdateInteractables()
		{
			// The interaction offset is 1.15 × the player car's half-width plus 0.85; a half-width
			// of 1 gives 2.0.
			float objectSpawnInfointeractionOffset = TrackModel.PlayerCar.Bounds.extents.x * 1.15f;

			objectSpawnInfointeractionOffset += 0.85f;
			CarLaneState laneState = TrackModel.PlayerCar.View.AnimationHandler.LaneState;
			Vector3 carPosition = TrackModel.PlayerCar.View.CarPivot.position;
			InteractableController.Update(TrackModel, carPosition.x, objectSpawnInfointeractionOffset, laneState, TrackModel.PlayerCar.Model.Config);
		}
	}
}
