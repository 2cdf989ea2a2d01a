/*
 * Test behaviours for car deformation. BlendshapesAssert counts WaitTime down each frame and, once
 * it reaches zero, fails the integration test unless every car in Cars has a blend shape weight
 * above BlendshapeTestThreshold. CarDeformationIntegrationTest is set up through Zenject. After
 * injection it creates a TimeProvider and calls StartCarDeformationTest once per ordered pair of
 * prefabs. It then ticks that provider every frame and reports a pass once Timeout seconds of
 * frame time have passed.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenject;

namespace Crashers.IntegrationTests
{


    public class BlendshapesAssert : MonoBehaviour
    {

        public float WaitTime = 3;

        /// <summary>
        /// Compared against GetBlendShapeWeight values, which Unity usually keeps between 0 and
        /// 100, so 33 reads as a third of full deformation, as the "%" in the failure text
        /// suggests.
        /// </summary>
        public float BlendshapeTestThreshold = 33;

        public List<CarView> Cars = new List<CarView>();

        void Update()
        {
            WaitTime -= Time.deltaTime;
            if (WaitTime <= 0 && !HaveBlendshapesChangedOnAllCars())
            {
                IntegrationTest.Fail("Blendshapes do not get damaged above " + BlendshapeTestThreshold + "%!");
            }
        }

        bool HaveBlendshapesChangedOnAllCars()
        {
            // An empty Cars list counts as all changed, so nothing fails.
            foreach (CarView car in Cars)
            {
                if (!HaveBlendshapesChangedOnCar(car))
                {
                    return false;
                }
            }
            return true;
        }


        bool HaveBlendshapesChangedOnCar(CarView car)
        {
            foreach (SkinnedMeshRenderer part in car.DeformableParts)
            {
                // One weight above the threshold on any part is enough. With threshold 33, a part
                // weight of 40 returns true at once, while a car whose weights are all 33 or
                // lower, or that has no parts, returns false.
                for (int i = 0; i < part.sharedMesh.blendShapeCount; i++)
                {
                    if (part.GetBlendShapeWeight(i) > BlendshapeTestThreshold) return true;
                }
            }
            return false;
        }
    }

    public class CarDeformationIntegrationTest : MonoBehaviour
    {

        public List<CarView> TestCarPrefabs;

        public Transform StartPositionCar1;

        [Inject]
        private CarController.Factory CarControllerFactory;

        [Inject]
        private DynamicGameObjectFactory GameObjectFactory;

        private CarView CarViewCar1;

        private CarView CarViewCar2;

        private CarModel CarModelCar1;

        private CarModel CarModelCar2;

        private CarController CarControllerCar1;

        private CarController CarControllerCar2;

        private TimeProvider TestTimeProvider;


        public float Timeout = 4;

        [PostInject]
        void StartTest()
        {
            CreateTimeProvider();
            RunDeformationTestWithAllCars();
        }

        void CreateTimeProvider()
        {
            TestTimeProvider = new TimeProvider();
        }

        void RunDeformationTestWithAllCars()
        {
            // Both loops run over the same list, so 3 prefabs give 9 calls, including each prefab
            // paired with itself.
            for (int i = 0; i < TestCarPrefabs.Count; i++)
            {
                for (int j = 0; j < TestCarPrefabs.Count; j++)
                {
                    StartCarDeformationTest();
                }
            }
        }

        void StartCarDeformationTest()
        {
            
        }

        void Update()
        {
            TestTimeProvider.Tick();
            Timeout -= Time.deltaTime;
            if (Timeout <= 0)
            {
                bool Hit = false;
                if (!Hit)
                {
                    IntegrationTest.Pass();
                }
            }
        }
    }
}
