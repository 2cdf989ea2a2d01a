/*
 * Spawns one player car for an editor scene. On Start, a coroutine loads audio, builds a car
 * config from balance data and waits for the car to load. It then shows the car, resets its
 * rotation and switches it to the lane-shift setup strategy. FixedUpdate steps the car only after
 * the coroutine sets the completion flag.
 */
using Foundation;
using Happy.Utils;
using UnityEngine;
using Zenject;

namespace Crashers
{
    public class EditorCarSpawner : MonoBehaviour
    {
        [Inject] private CarProvider CarProvider;
        [Inject] private IBalanceDataProvider BalanceDataProvider;
        [Inject] private IAudioController AudioController;

        private Car Car;
        private bool SetupComplete = false;

        private void Start()
        {
            Foundation.TaskManager.StartRoutine(Co_Init(), string.Empty);
        }

        private System.Collections.IEnumerator Co_Init()
        {
            AudioController.LoadAudioController();
            CarConfig dummyConfig = DummyCarConfig.GetJson(BalanceDataProvider).ToObject<CarConfig>();
            // The coroutine pauses here until the load finishes, because the car must exist before
            // it can be shown or fetched.
            yield return CarProvider.LoadCar(CarProvider.CarRole.Player, dummyConfig).WaitInCoroutine();

            CarProvider.ShowCar(CarProvider.CarRole.Player);
            Car = CarProvider.GetCar(CarProvider.CarRole.Player);
            Car.View.transform.rotation = Quaternion.identity;
            Car.SetStrategy(CarStrategyId.LaneShiftSetup);

            SetupComplete = true;
        }

        private void FixedUpdate()
        {
            if (Car != null && SetupComplete)
                Car.Update();
        }
    }
}
