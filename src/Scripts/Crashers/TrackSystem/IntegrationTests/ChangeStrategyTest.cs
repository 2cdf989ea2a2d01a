/*
 * Checks that leaving the CarPorn race state moves the race to CountDown and switches both cars to
 * the CountDown strategy. Initialize resets the crash balance data and starts a coroutine that
 * loads the test assets and audio, loads and shows the player and enemy cars, then builds and sets
 * up the test track. It then wires the race state factory to the track and enters CarPorn. Only
 * after that transition finishes does it listen for the next race state change, which decides pass
 * or fail.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenject;
using Foundation;
using Crashers.GameStates.Race;
using Happy.Utils;
using Crashers.AssetProviderSystem;
using Crashers.TrackSystem;
using Happy;
using Crashers.PowerUps;
using Happy.Game.PowerUps;

namespace Crashers.IntegrationTests
{
	public class ChangeStrategy : IInitializable
	{

		IAssetLoader AssetLoader;
		Track.Factory TrackFactory;
		Track Track;
		CarProvider CarProvider;
		IAudioController AudioController;
		IGameStateMachine <RaceStateId> RaceStateMachine;
		IRaceStateFactory RaceStateFactory;
		IBalanceDataProvider BalanceDataProvider;

		public ChangeStrategy(
			IAssetLoader assetLoader,
			Track.Factory trackFactory,
			IGameStateMachine <RaceStateId> raceStateMachine,
			IRaceStateFactory raceStateFactory,
			CarProvider carProvider,
			IBalanceDataProvider balanceDataProvider,
			IAudioController audioController,
			IAssetProvider assetProvider)
		{
		
			AssetLoader	= assetLoader;
			TrackFactory	= trackFactory;
			RaceStateMachine = raceStateMachine;
			RaceStateFactory = raceStateFactory;
			this.CarProvider = carProvider;
			this.AudioController = audioController;
			this.BalanceDataProvider = balanceDataProvider;
		}

		public void Initialize()
		{
			// Fresh default crash balance values are set before any car or track is built from the
			// provider.
			BalanceDataProvider.CrashBalanceData = new CrashBalanceValues();
			StartIntegrationTest();
		}
		
		void StartIntegrationTest()
		{
			TaskManager.StartRoutine(Co_StartTest(), string.Empty);
		}


		IEnumerator Co_StartTest()
		{
			var assetList = new List<string>()
			{
				"PlayerCamera", "TestTrack", "ActionMoment", "FX_CarPornFog"
			};
			// All four assets share the loader id "TEST", which CleanUpScene later unloads in a
			// single call.
			yield return  AssetLoader.LoadAssetsAsync (assetList, "TEST").WaitInCoroutine ();
			AudioController.LoadAudioController();

			// Both cars are loaded from this same dummy config.
			CarConfig dummyConfig = DummyCarConfig.GetJson(BalanceDataProvider).ToObject<CarConfig>();
			
			yield return CarProvider.LoadCar(CarProvider.CarRole.Player,dummyConfig).WaitInCoroutine();
			CarProvider.ShowCar(CarProvider.CarRole.Player);

			yield return CarProvider.LoadCar(CarProvider.CarRole.Enemy,dummyConfig).WaitInCoroutine();
			CarProvider.ShowCar(CarProvider.CarRole.Enemy);

			Track = TrackFactory.Create("TestTrack");

			Track.Setup();

			(RaceStateFactory as RaceStateFactory).Setup(Track.Controller,Track.Model);

			// Subscribing only after the CarPorn transition completes means that entering CarPorn
			// is not counted as the change under test.
			yield return RaceStateMachine.GoToState(RaceStateId.CarPorn).WaitInCoroutine();
			
			Track.Model.OnRaceStateChanged += CheckForChangedRaceState;
		}


		void CheckForCarPornStateEnter(RaceStateId newState)
		{
			Track.Model.OnRaceStateChanged -= CheckForCarPornStateEnter;
			if (newState != RaceStateId.CarPorn)
			{
				IntegrationTest.Fail ("Expected CarPorn State after Enter CarPorn");
			}
		}

		void CheckForChangedRaceState (RaceStateId newState)
		{
			// Unsubscribes first, so only the first state change after CarPorn is checked.
			Track.Model.OnRaceStateChanged -= CheckForChangedRaceState;
			
			// The checks run in order and stop at the first failure. The scene is cleaned up only
			// when all three pass.
			if (newState != RaceStateId.CountDown)
			{
				IntegrationTest.Fail ("Expected CountDown State after Leving CarPorn, but get: " + newState);

			}
			else if (Track.Model.PlayerCar.Model.ActiveStrategyId != CarStrategyId.CountDown)
			{
				IntegrationTest.Fail ("Expected ActiveStrategy on PlayerCar to be CountDown");

			}
			else if (Track.Model.EnemyCar.Model.ActiveStrategyId != CarStrategyId.CountDown)
			{
				IntegrationTest.Fail ("Expected ActiveStrategy on EnemyCar to be CountDown");
			}
			else
			{
				CleanUpScene ();
			
				IntegrationTest.Pass ();
			}
		}
		
		void CleanUpScene()
		{
			AudioController.RemoveAudioController();
			AssetLoader.UnloadAssetsByLoaderId("TEST");
			AssetLoader.UnloadAssetsByLoaderId("System://CarProvider");
			AssetLoader.UnloadAssetsByLoaderId("System://CarProvider/PlayerCar");
		}
	}
}
