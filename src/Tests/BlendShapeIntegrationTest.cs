/*
 * Drives a physics collider into a loaded car from four sides and checks which blend shapes
 * deform. After one car has been hit on all four sides, the test moves to the next AvailableCars
 * value, and it passes after the last one. Initialize fixes the crash parameters, then SetupScene
 * loads the first car asynchronously and calls StartTest. FixedTick then polls the Collided flag
 * set by BlendShapeTestCollider. On each hit the active blend shape names are turned into hit box
 * sides and compared with the side being hit. SetupDone gates ticking while cars load or the scene
 * resets.
 */
using System;
using System.Collections.Generic;
using Zenject;
using UnityEngine;
using Foundation;
using Happy.Utils;
using Happy.CrashData;
using Happy.Feedback_;

namespace Crashers.IntegrationTests
{
    public class BlendShapeIntegrationTest : IInitializable, IFixedTickable
    {
        const string LOADER_ID = "Test://BlendShapeIntegrationTest";

        AvailableCars SelectedCar;
        string AssetId;
        string CarId;
        Car Car;

        BlendShapeTestCollider TestCollider;
        bool SetupDone;
        /// <summary>
        /// This multiplies the collider's forward axis in HitCar. For direction 0 the yaw is 180,
        /// so forward is -Z and the force is (0, 0, -800000).
        /// </summary>
        int ColliderSpeed = 800000;

        /// <summary>
        /// This indexes both HittingDirectionColliderData and the switch in
        /// GetHitBoxSideFromDirection. It runs from 0 to 3 for each car.
        /// </summary>
        int ChosenHittingDirection;

        float ImpactForceCar = 1;
        float ImpactForceCollider = 1;
        float OverrideDiffInfluence = 1;
        float OverrideSumInfluence = 1;
        float OverrideDividend = 2;

        /// <summary>
        /// Each entry pairs a spawn position with Euler angles. The order must match
        /// GetHitBoxSideFromDirection (0 Front, 1 Right, 2 Back, 3 Left), because both are indexed
        /// by ChosenHittingDirection.
        /// </summary>
        List<Vector3[]> HittingDirectionColliderData = new List<Vector3[]>()
        {
            // [x] = Position, [y] = Rotation
            new[] { new Vector3(0, 1, 6), new Vector3(0, 180, 0) },   // Hitting Front
            new[] { new Vector3(6, 1, 0), new Vector3(0, 270, 0) },   // Hitting Right
            new[] { new Vector3(0, 1, -6), new Vector3(0, 0, 0) },    // Hitting Back
            new[] { new Vector3(-6, 1, 0), new Vector3(0, 90, 0) }    // Hitting Left
        };

        CarProvider CarProvider;
        IBalanceDataProvider BalanceDataProvider;
        ICrashDataProvider CrashDataProvider;

        public BlendShapeIntegrationTest( CarProvider carProvider, IBalanceDataProvider balanceDataProvider, ICrashDataProvider crashDataProvider ) {
            this.CarProvider = carProvider;
            this.BalanceDataProvider = balanceDataProvider;
            this.CrashDataProvider = crashDataProvider;
        }

        public void Initialize() {
            // Replaces the crash balance data and forces the named crash. It then builds dynamic
            // crash values from the Middle weight class entry and overwrites its sum influence,
            // difference influence and dividend, so each car is hit with the same numbers.
            BalanceDataProvider.CrashBalanceData = new CrashBalanceValues();
            CrashDataProvider.ManuallyChooseCrash("override_crash");
            CrashDataProvider.DynamicCrashValues = new DynamicCrashValues( ImpactForceCar, ImpactForceCollider,
                WeightClass.Middle, BalanceDataProvider.WeightclassBalanceData[WeightClass.Middle.ToString()] );

            CrashDataProvider.DynamicCrashValues.WeightClassBalanceData.SumInfluence = OverrideSumInfluence;
            CrashDataProvider.DynamicCrashValues.WeightClassBalanceData.DifferenceInfluence = OverrideDiffInfluence;
            CrashDataProvider.DynamicCrashValues.WeightClassBalanceData.Dividend = OverrideDividend;

            SetupScene();
        }

        void SetupScene()
        {
            // Needs a scene object named TestBlendShapeCollider that carries a
            // BlendShapeTestCollider. Setup caches the Rigidbody that
            // SetTestColliderHittingDirection uses next.
            TestCollider = GameObject.Find("TestBlendShapeCollider").GetComponent<BlendShapeTestCollider>();
            TestCollider.Setup();

            // Hit Bounds Collider, otherwise missing side will default to -1 on IsValidBlendShape since if statements are not satisfied.
            SetTestColliderHittingDirection(0);

            // Create car       
            SelectCar(AvailableCars.Annihilator_Level_0);
            // StartTest waits for the asynchronous load, because Car is only assigned inside
            // LoadCarAsset's continuation.
            LoadCarAsset().ContinueWith( (x) => {
                StartTest();
            });
        }

        Task LoadCarAsset() {
            // Car is non-null from the second load on, so the previous player car is removed
            // before the next one loads.
            if( Car != null ) {
                CarProvider.RemoveCar( CarProvider.CarRole.Player );
            }

            // Starts from the dummy config JSON and overrides only the asset and car ids chosen by
            // SelectCar.
            var carConfig = JsonUtils.ToObject<CarConfig>( DummyCarConfig.GetJson(BalanceDataProvider) );
            carConfig.AssetId = AssetId;
            carConfig.CarId = CarId;
            return CarProvider.LoadCar( CarProvider.CarRole.Player, carConfig )
                .ContinueWith( delegate( Task x ) {
                    CarProvider.ShowCar( CarProvider.CarRole.Player );
                    CreateCar();
                    SetupCar(CarProvider.CarRole.Player);

                    // Crash Strategy only
                    Car.Controller.SetStrategy(CarStrategyId.Crash);
                });
        }

        void SelectCar(AvailableCars carToTest)
        {
            SelectedCar = carToTest;
            // The enum member name is used as the asset id, for example Annihilator_Level_0.
            AssetId = SelectedCar.ToString();
            CarId = GetCarIdFromAssetId();
        }

        string GetCarIdFromAssetId()
        {
            const char CAR_ID_SEARCH_DELIMITER = '_';
            // Returns the text before the first underscore, so Annihilator_Level_0 gives
            // Annihilator. A name with no underscore is returned whole.
            return AssetId.Split(CAR_ID_SEARCH_DELIMITER)[0];
        }

        void CreateCar() {
            Car = CarProvider.GetCar(CarProvider.CarRole.Player);
        }

        void SetupCar(CarProvider.CarRole role ) {
            bool isWinner = true;
            Car.Model.IsWinner = isWinner;
            Car.View.name = role.ToString();
        }

        public void ResetScene()
        {
            ResetCar();
            ResetTestCollider();
        }

        void ResetCar()
        {
            // Runs before the collider reset in ResetScene. The strategy is set after Reset so the
            // car is in the crash strategy for the next hit.
            Car.Reset();
            // Set to Crash Strategy only
            Car.Controller.SetStrategy(CarStrategyId.Crash);
        }

        public void ResetTestCollider()
        {
            SetTestColliderHittingDirection(ChosenHittingDirection);
        }

        public void SetTestColliderHittingDirection(int direction)
        {
            // Stored so ResetTestCollider, StartTest's log and SetUpNextTestOrFinish know the
            // current side.
            ChosenHittingDirection = direction;

            // Reset Rigidbody 
            TestCollider.Rigidbody.velocity = Vector3.zero;
            // Velocity is zeroed before moving the body so leftover motion from the last hit does
            // not carry over. Collided is cleared last so only a new contact counts.
            TestCollider.Rigidbody.position = HittingDirectionColliderData[direction][0];
            TestCollider.gameObject.transform.eulerAngles = HittingDirectionColliderData[direction][1];

            TestCollider.Collided = false;
        }

        void Cleanup() {
            if( Car != null ) {
                CarProvider.RemoveCar( CarProvider.CarRole.Player );
            }
        }

        public void StartTest()
        {
            SetupDone = true;
            Debug.Log("Testing " + Car.Model.Config.CarId + "on side " + GetHitBoxSideFromDirection(ChosenHittingDirection));
            HitCar();
        }

        public void HitCar()
        {
            // Collider Movement: Via Hit Collider
            Vector3 directionalForce = TestCollider.transform.forward * ColliderSpeed;
            // The force acts at the collider's own position along its forward axis, using the
            // orientation set from the direction table.
            Vector3 hittingPoint = TestCollider.transform.position;
            TestCollider.Rigidbody.AddForceAtPosition(directionalForce, hittingPoint);
        }

        bool TestForCollision()
        {
            // Collided is set in BlendShapeTestCollider.OnCollisionEnter, and only for contacts
            // with a MinBoundsCollider.
            if (TestCollider.Collided)
            {
                // Start Testing
                return true;
            }
            return false;
        }

        void EvaluateResultOfCollision()
        {
            TestIfAffectedBlendShapesFitCollisionDirection();
        }
        
        void TestIfAffectedBlendShapesFitCollisionDirection()
        {
            // Fails unless the hit side appears among the affected sides. For example, direction 1
            // needs at least one shape weighted above 0 whose name starts with Right followed by
            // an underscore.
            List<string> listOfAffectedBlendShapes = GetAffectedBlendShapes();
            List<HitBox.Side> listOfHitBoxSides = GetAffectedHitBoxSides(listOfAffectedBlendShapes);
            HitBox.Side testedHitBoxSide = GetHitBoxSideFromDirection(ChosenHittingDirection);

            if (!listOfHitBoxSides.Contains(testedHitBoxSide))
            {
                IntegrationTest.Fail("Tested side was not affected after collision. Tested side: " + testedHitBoxSide);
            }
        }

        HitBox.Side GetHitBoxSideFromDirection(int direction)
        {
            // The cases follow the row order of HittingDirectionColliderData.
            switch ( direction )
            {
                case 0:
                    return HitBox.Side.Front;
                case 1:
                    return HitBox.Side.Right;
                case 2:
                    return HitBox.Side.Back;
                default:
                    if ( direction == 3 ) {
                        return HitBox.Side.Left;
                    } else {
                        IntegrationTest.Fail("Unhandled collision direction: " + direction);
                        // to satisfy return
                        return HitBox.Side.Front;
                    }
            }
        }

        List<HitBox.Side> GetAffectedHitBoxSides(List<string> affectedBlendShapes)
        {
            const char SIDE_SEARCH_DELIMITER = '_';
            List<HitBox.Side> listOfHitBoxSides = new List<HitBox.Side>();

            foreach( string blendShape in affectedBlendShapes)
            {
                // The prefix must be an exact HitBox.Side member name, otherwise Enum.Parse throws
                // an ArgumentException.
                string hitBoxSideAsStr = blendShape.Split(SIDE_SEARCH_DELIMITER)[0];
                HitBox.Side hitBoxSide = (HitBox.Side)Enum.Parse(typeof(HitBox.Side), hitBoxSideAsStr);
                // Sides are added once each, so several shapes on the same side produce a single
                // entry.
                if (!HitBoxSideContainsElement(listOfHitBoxSides, hitBoxSide))
                {
                    listOfHitBoxSides.Add(hitBoxSide);
                }
            }
            return listOfHitBoxSides;
        }

        bool HitBoxSideContainsElement(List<HitBox.Side> listOfHitBoxSides, HitBox.Side hitBoxSide)
        {
            bool containsHitBoxSide = false;
            // Scans the whole list without stopping early, which gives the same result as
            // List.Contains.
            foreach (HitBox.Side HitBoxSideElement in listOfHitBoxSides)
            {
                if (HitBoxSideElement == hitBoxSide)
                {
                    containsHitBoxSide = true;
                }
            }
            return containsHitBoxSide;
        }

        List<string> GetAffectedBlendShapes()
        {
            List<string> listOfActiveBlendShapes = new List<string>();
            foreach (SkinnedMeshRenderer skinnedMeshRenderer in Car.View.DeformableParts)
            {
                // Names and counts come from the shared mesh, but weights come from each renderer,
                // so only this car's deformation counts. Any weight above 0 marks a shape as
                // affected.
                int blendShapeCount = skinnedMeshRenderer.sharedMesh.blendShapeCount;
                for (int i = 0; i < blendShapeCount; i++)
                {
                    if ((skinnedMeshRenderer.GetBlendShapeWeight(i) > 0))
                    {
                        listOfActiveBlendShapes.Add(skinnedMeshRenderer.sharedMesh.GetBlendShapeName(i));
                    }
                }
            }
            return listOfActiveBlendShapes;
        }

        void SetUpNextTestOrFinish()
        {
            // Direction 3 (Left) is the last of the four sides.
            bool hasCollidedFromAllSides = (ChosenHittingDirection == 3) ? true : false;
            // Compares the enum's integer value with the member count minus one, which finds the
            // final car only when AvailableCars values run consecutively from 0.
            bool isLastCar = ((int)SelectedCar == System.Enum.GetNames(typeof(AvailableCars)).Length - 1) ? true : false;

            if ((hasCollidedFromAllSides) && (isLastCar))
            {
                // Every branch clears SetupDone so FixedTick stops polling while the next hit is
                // prepared.
                SetupDone = false;
                TestFinishedSuccessfully();
            }

            else if (hasCollidedFromAllSides)
            {
                SetupDone = false;
                ChosenHittingDirection = 0;
                // Moves to the next enum value and reloads. ResetScene then returns the collider
                // to direction 0 once loading completes.
                SelectCar(SelectedCar + 1);
                LoadCarAsset().ContinueWith((x) =>
                {
                    ResetScene();
                    StartTest();
                });
            }
            else
            {
                SetupDone = false;
                // Same car, next side. The index is raised before ResetScene so the collider moves
                // to the new position, and StartTest sets SetupDone again at once.
                ChosenHittingDirection = ChosenHittingDirection+1;
                ResetScene();
                StartTest();
            }
        }

        void TestFinishedSuccessfully()
        {
            // Removes the player car before reporting the pass.
            Cleanup();
            IntegrationTest.Pass();
        }

        public void FixedTick( )
        {
            // SetupDone stays false until the first car has loaded and while a new car is loading.
            if ( !SetupDone ) {
                return;
            }

            // The car is advanced here on every physics tick while a hit is in progress.
            Car.Update();

            bool collisionHasHappened = TestForCollision();
            // The blend shapes are evaluated in the same tick the contact is seen, then the next
            // side or car is set up.
            if ( collisionHasHappened ) {
                EvaluateResultOfCollision();
                SetUpNextTestOrFinish();
            }
        }
    }
}
