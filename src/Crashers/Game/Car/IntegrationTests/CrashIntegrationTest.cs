/*
 * Crash test for two cars built from the dummy car config. After injection it starts an async load
 * of the Degoryan asset under the IntegrationTest loader. The load's continuation creates both
 * cars, fails if either lacks a MainBody, and switches both controllers to the crash strategy.
 * FixedUpdate then steps both cars on each physics tick. Once Timeout seconds of frame time have
 * passed, Update fails if any of Car1's CarParts is not active and enabled, then reports a pass.
 */
using UnityEngine;
using Zenject;
using Crashers.Installers.Systems;
using Foundation;
using Happy.Utils;

namespace Crashers.IntegrationTests
{
    public class CrashIntegrationTest : MonoBehaviour
    {
        public Transform StartPositionCar1;
        public Transform StartPositionCar2;
        public BlendshapesAssert BlendshapeAssert;

        [Inject]
        IAssetProvider AssetProvider = null;

        [Inject]
        IBalanceDataProvider BalanceDataProvider = null;

        [Inject]
        Car.Factory CarFactory = null;

        private Car Car1;
        private Car Car2;

        private TimeProvider TestTimeProvider;

        public float Timeout = 4;

        [PostInject]
        void StartTest()
        {
            CreateTimeProvider();
            RunCrashTestWithAllCars();
        }

        void CreateTimeProvider()
        {
            TestTimeProvider = new TimeProvider();
        }

        void RunCrashTestWithAllCars()
        {
            AssetProvider.LoadAssetAsync("Degoryan", "IntegrationTest").ContinueWith((task) =>
            {
                Car1 = CreateCar();
                Car2 = CreateCar();
                TestCarSetups();
                StartCrash();
            });
        }

        void TestCarSetups()
        {
            if (Car1.View.MainBody == null)
            {
                IntegrationTest.Fail("Car1 MainBody is Null");
            }

            if (Car2.View.MainBody == null)
            {
                IntegrationTest.Fail("Car2 MainBody is Null");
            }
        }

        Car CreateCar()
        {
            // Each call deserializes a fresh CarConfig from the dummy JSON, so the two cars get
            // separate config objects.
            CarConfig carConfig = DummyCarConfig.GetJson(this.BalanceDataProvider).ToObject<CarConfig>();
            
            return CarFactory.Create(carConfig);
        }

        void StartCrash()
        {
            Car1.Controller.SetStrategy(CarStrategyId.Crash);
            Car2.Controller.SetStrategy(CarStrategyId.Crash);
        }

        void FixedUpdate()
        {
            // Car1 stays null until the load continuation runs, so no car is stepped before then;
            // Car2 is assigned right after Car1 in that continuation.
            if(Car1 != null)
            {
                Car1.Update();
                Car2.Update();
            }
            
        }

        void Update()
        {
            TestTimeProvider.Tick();
            Timeout -= Time.deltaTime;
            if (Timeout <= 0)
            {
                bool Hit = false;

                // With the default Timeout of 4, every part must be enabled by about 4 seconds of
                // frame time after the scene starts.
                foreach (CarPart part in Car1.View.CarParts)
                {
                    if (!part.isActiveAndEnabled)
                    {
                        IntegrationTest.Fail("Car 1 - not all CarParts got enabled");
                    }
                
                }
                if (!Hit)
                {
                    IntegrationTest.Pass();
                }
            }
        }
    }

    public class CrashIntegrationTestInstaller : MonoInstaller
    {
        public override void InstallBindings()
        {
            // Installs the essential, car, asset and car-effect systems that the test's injected
            // fields come from.
            Container.Install<EssentialSystemsInstaller>();
            Container.Install<CarInstaller>();
            Container.Install<AssetSystemInstaller>();
            Container.Install<CarEffectsInstaller>();
        }
    }
}
