/*
 * Drives CarProvider through a car's lifecycle as a Zenject IInitializable. Initialize wraps
 * Co_TestCarLifeCycle in a Task whose continuation reports a pass. The lifecycle runs its steps
 * strictly one after another through TaskManager: load, remove, get, show and hide, then move a
 * preview car into the player role. Each step that loads a car removes the Player car again at its
 * end, so the next step starts with an empty Player slot. All checks use the single dummy config
 * built in the constructor.
 */
using System.Collections;
using Happy.Feedback_;
using Happy.Utils;
using Zenject;
using UnityEngine;
using Foundation;

namespace Crashers
{
    public class CarProviderTest : IInitializable
    {
        const string LOADER_ID_1 = "IntegrationTest://CarProvider";

        CarProvider CarProvider;
        CarConfig TestCar1;
        IBalanceDataProvider BalanceDataProvider;

        public CarProviderTest(CarProvider carProvider, IBalanceDataProvider balanceDataProvider)
        {
            CarProvider = carProvider;
            BalanceDataProvider = balanceDataProvider;
            // Built in the constructor, so the config exists before Initialize starts any routine.
            SetupTestConfigs();
        }

        void SetupTestConfigs()
        {
            TestCar1 = DummyCarConfig.GetInstance(this.BalanceDataProvider);
        }

        public void Initialize()
        {
            Task testTask = new Task(Co_TestCarLifeCycle());
            testTask.ContinueWith((t) => { IntegrationTest.Pass(); });
            testTask.Start();
        }

        IEnumerator Co_TestCarLifeCycle()
        {
            //Test Car Load/Remove    
            yield return TaskManager.StartRoutine(Co_LoadCar());
            // Order matters: Co_GetCar first expects GetCar to throw, which holds only because
            // Co_RemoveCar has just emptied the Player slot.
            yield return TaskManager.StartRoutine(Co_RemoveCar());
            yield return TaskManager.StartRoutine(Co_GetCar());
            yield return TaskManager.StartRoutine(Co_ShowCar());
            yield return TaskManager.StartRoutine(Co_ChangePreviewToPlayerCar());
        }

        IEnumerator Co_ChangePreviewToPlayerCar()
        {
            yield return TaskManager.StartRoutine(Co_LoadCarHelper(CarProvider.CarRole.PreviewPlayer));
            // After loading into PreviewPlayer, ChangePreviewRoleToPlayer must move that same Car
            // object. The preview slot must then be empty, the Player slot filled, and both
            // lookups must return the identical reference.
            Car previewCar = GetCar(CarProvider.CarRole.PreviewPlayer);
            IntegrationTestUtils.Assert(previewCar != null, "Preview Car cannot be loaded for ChangePreviewToPlayer Test");
            CarProvider.ChangePreviewRoleToPlayer();
            Car playerCar = GetCar(CarProvider.CarRole.Player);
            IntegrationTestUtils.Assert(!CarProvider.HasCar(CarProvider.CarRole.PreviewPlayer), "Preview Car still exists after transfer to Player");
            IntegrationTestUtils.Assert(CarProvider.HasCar(CarProvider.CarRole.Player), "Player Car does not exists after transfer to Player");
            IntegrationTestUtils.Assert(previewCar == playerCar, "Player car is not the same as the Preview Car");
            // The moved car now sits in the Player role, so the ordinary Player removal cleans it
            // up.
            yield return TaskManager.StartRoutine(Co_RemoveCar());
        }

        IEnumerator Co_ShowCar()
        {
            yield return TaskManager.StartRoutine(Co_LoadCar());
            CarView carView = CarProvider.GetCarViewOfRole(CarProvider.CarRole.Player);
            // A freshly loaded car view is expected to stay inactive until ShowCar is called, and
            // each visibility change is checked only after the frame ends.
            IntegrationTestUtils.Assert(carView.gameObject.activeSelf == false, "Car is visible after GetCar()");
            CarProvider.ShowCar(CarProvider.CarRole.Player);
            yield return new WaitForEndOfFrame();
            IntegrationTestUtils.Assert(carView.gameObject.activeSelf == true, "Car is not visible after call ShowCar()");
            CarProvider.HideCar(CarProvider.CarRole.Player);
            yield return new WaitForEndOfFrame();
            IntegrationTestUtils.Assert(carView.gameObject.activeSelf == false, "Car is visible after HideCar()");
            yield return TaskManager.StartRoutine(Co_RemoveCar());
        }

        IEnumerator Co_LoadCar()
        {
            yield return TaskManager.StartRoutine(Co_LoadCarHelper(CarProvider.CarRole.Player));
            // The result is discarded; TestLoadedCar checks the load through HasCar and a scene
            // lookup instead.
            GetCar(CarProvider.CarRole.Player);
            TestLoadedCar();
        }

        IEnumerator Co_LoadCarHelper(CarProvider.CarRole role)
        {
            // Yielding here holds the caller until the load has been awaited, so the checks that
            // follow see the loaded car.
            yield return CarProvider.LoadCar(role, TestCar1).WaitInCoroutine();
        }

        IEnumerator Co_RemoveCar()
        {
            CarProvider.RemoveCar(CarProvider.CarRole.Player);
            // Waiting for the end of the frame lets the rest of this frame's work run before the
            // scene lookup in TestIfCarIsRemoved.
            yield return new WaitForEndOfFrame();
            TestIfCarIsRemoved();
        }

        IEnumerator Co_GetCar()
        {
            // Passed as a delegate, so AssertException can invoke it and catch the expected
            // InvalidOperationException.
            IntegrationTestUtils.AssertException<System.InvalidOperationException>(GetPlayerCar, "Get car before load should throw an InvalidOperation Exception!");
            yield return TaskManager.StartRoutine(Co_LoadCar());
            Car car = GetCar(CarProvider.CarRole.Player);
            IntegrationTestUtils.Assert(car != null, "Cannot GetCar() after loading");
            yield return TaskManager.StartRoutine(Co_RemoveCar());
        }

        //Helper Methods

        void TestLoadedCar()
        {
            // Besides the filled Player slot, the Enemy and PreviewPlayer slots must stay empty,
            // and GameObject.Find must return an object named after the config's AssetId.
            IntegrationTestUtils.Assert(CarProvider.HasCar(CarProvider.CarRole.Player), "Car is not added to CarProvider list");
            IntegrationTestUtils.Assert(!CarProvider.HasCar(CarProvider.CarRole.Enemy), "Car is added to Enemy Slot - should be Player!");
            IntegrationTestUtils.Assert(!CarProvider.HasCar(CarProvider.CarRole.PreviewPlayer), "Car is added to Preview Slot - should be Player!");
            GameObject car_prefab_in_scene = GameObject.Find(TestCar1.AssetId);
            IntegrationTestUtils.Assert(
                car_prefab_in_scene != null,
                string.Format("No Asset loaded for Car: {0} after CarProvider.LoadCar() ", TestCar1.AssetId)
            );
        }

        void TestIfCarIsRemoved()
        {
            GameObject car_prefab_in_scene = GameObject.Find(TestCar1.AssetId);
            IntegrationTestUtils.Assert(
                car_prefab_in_scene == null,
                string.Format("Asset still loaded for Car: {0} after CarProvider.RemoveCar() ", TestCar1.AssetId)
            );
            IntegrationTestUtils.Assert(!CarProvider.HasCar(CarProvider.CarRole.Player), "Car Provider should not HasCar() after RemoveCar()");
        }

        /// <summary>
        /// Wraps GetCar as a parameterless method for AssertException.
        /// </summary>
        void GetPlayerCar()
        {
            GetCar(CarProvider.CarRole.Player);
        }

        Car GetCar(CarProvider.CarRole role)
        {
            return CarProvider.GetCar(role);
        }

    }
}
