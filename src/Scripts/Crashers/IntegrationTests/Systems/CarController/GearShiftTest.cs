/*
 * Checks that publishing a gear-shift button message gives a newly built player car an active
 * effect. Initialize builds a CarModel from the dummy balance config, wraps it in a race-strategy
 * CarController, then publishes the message. Tick then polls that same model every frame and
 * passes the test once any effect is active.
 */
using Happy.Utils;
using Happy.Feedback_;
using Crashers.PowerUps;
using Happy.Messages;
using UnityEngine;
using Zenject;

namespace Crashers.IntegrationTests
{
	public class GearShiftTest : IInitializable, ITickable
	{
		const string LOG_TAG = "ActionMomentTest";
		
		// dependencies
		CarController.Factory CarControllerFactory;
		IHappyMessengerHub MessageBus;
		
		CarModel CarModel;
		CarController CarController;
		IBalanceDataProvider BalanceDataProvider;
		PowerUpFactory PowerUpFactory;

		public GearShiftTest(CarController.Factory controllerFactory, IHappyMessengerHub messageBus, IBalanceDataProvider balanceDataProvider, IAudioController audioController)
		{
			CarControllerFactory = controllerFactory;
			MessageBus = messageBus;
			BalanceDataProvider = balanceDataProvider;
			// The CarModel is built from this factory, and its last two arguments are passed as
			// null.
			PowerUpFactory = new PowerUpFactory(balanceDataProvider, messageBus, audioController, null, null);
			
		}
		
		
		public void Initialize()
		{
			Feedback.Log(LOG_TAG, "Initializing");
			

			CarModel = new CarModel(PowerUpFactory, DummyCarConfig.GetJson(BalanceDataProvider).ToObject<CarConfig>(), CarProvider.CarRole.Player, null);
			CarModel.Position = Vector3.one;
			CarController = CarControllerFactory.Create(CarModel);
			CarController.SetStrategy(CarStrategyId.Race);
			// this mimics what happens when you push gear shift button
			var pressedMsg = new GearShiftMessageUIButtonPressed(this);
			MessageBus.Publish(pressedMsg);

		}

		// test succeeds when the car has an effect active
		public void Tick()
		{
			// The test passes on the first frame with at least one active effect. With none, Tick
			// keeps polling and never fails on its own.
			if(CarModel.GetActiveEffects().Count > 0)
			{
				IntegrationTest.Pass();
			}
		}
	}
}
