/*
 * Checks that setting up the test track picks up both the player car and the enemy car. A
 * coroutine started from Initialize loads the test assets, then loads and shows a player and an
 * enemy car from the same dummy config. It then creates and sets up the track and asserts that the
 * track model holds both cars.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Foundation;
using Zenject;
using Happy.Utils;
using Crashers.TrackSystem;
using Crashers.AssetProviderSystem;


namespace Crashers.IntegrationTests
{
	public class CreateCars : IInitializable
	{

		IAssetLoader AssetLoader;
		Track.Factory TrackFactory;
		Track Track;
		CarProvider CarProvider;
		IBalanceDataProvider BalanceDataProvider;

		public CreateCars(
			IAssetLoader assetLoader,
			Track.Factory trackFactory,
			CarProvider carProvider,
			IBalanceDataProvider balanceDataProvider)
		{
			AssetLoader = assetLoader;
			TrackFactory = trackFactory;
			this.CarProvider = carProvider;
			this.BalanceDataProvider = balanceDataProvider;
		}

		public void Initialize()
		{
			// Balance data is replaced with fresh defaults before the dummy car config is read
			// from the provider.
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
				"PlayerCamera", "TestTrack", "ActionMoment"
			};
			yield return  AssetLoader.LoadAssetsAsync (assetList, "TEST").WaitInCoroutine ();

			CarConfig dummyConfig = DummyCarConfig.GetJson(BalanceDataProvider).ToObject<CarConfig>();
			
			yield return CarProvider.LoadCar(CarProvider.CarRole.Player,dummyConfig).WaitInCoroutine();
			CarProvider.ShowCar(CarProvider.CarRole.Player);

			yield return CarProvider.LoadCar(CarProvider.CarRole.Enemy,dummyConfig).WaitInCoroutine();
			CarProvider.ShowCar(CarProvider.CarRole.Enemy);

			Track = TrackFactory.Create("TestTrack");

			// The assertions run right after Setup, with no frame wait in between.
			Track.Setup();

			IntegrationTest.Assert(Track.Model.PlayerCar != null);
			IntegrationTest.Assert(Track.Model.EnemyCar != null);
		}

	}

}
