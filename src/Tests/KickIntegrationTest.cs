/*
 * Crashes two cars at StartPosition1 and StartPosition2 and checks that their crash states and
 * kick sequences stay consistent. Each round sets both cars to one of three speeds. When both cars
 * reach End, the next speed or car pair is loaded, and the test passes after the final pair.
 * Loading is asynchronous, so SetupDone gates FixedTick. Within a round, FixedTick first waits
 * until both cars are kicking, then checks kick indices every tick, and finally watches for both
 * End states.
 */
using System;
using Zenject;
using UnityEngine;
using Foundation;
using Happy.Utils;
using Happy.CrashData;
using Happy.Feedback_;

namespace Crashers.IntegrationTests
{
    public class KickIntegrationTest : IInitializable, IFixedTickable
    {
        const string LOADER_ID = "Test://KickIntegrationTest";

        /// <summary>
        /// Enables the per-tick state log in CheckIfCarsCollided.
        /// </summary>
        bool DEBUG = false;
        Transform StartPositionCar1;
        Transform StartPositionCar2;
        AvailableCars Car1AssetId;   
        AvailableCars Car2AssetId;
        Car Car1;
        Car Car2;

        float ImpactForceCar1 = 1;      
        float ImpactForceCar2 = 1;

        /// <summary>
        /// Left at the float default of 0, while the sum influence and dividend overrides are set
        /// to 1 and 2.
        /// </summary>
        float OverrideDiffInfluence;        
        float OverrideSumInfluence = 1;
        float OverrideDividend = 2;

        /// <summary>
        /// Index into TestSpeeds. Together with Car1AssetId and Car2AssetId it defines the current
        /// round.
        /// </summary>
        int CurrentSpeedIndex;
        /// <summary>
        /// Kick indices seen on the previous tick, compared with the current ones in
        /// TestIfCorrectKickWasAcitvatedForCar.
        /// </summary>
        int Car1LastKickIndex;
        int Car2LastKickIndex;

        /// <summary>
        /// Both cars get the same base speed each round, cycling through indices 0 to 2 before the
        /// car pair changes.
        /// </summary>
        float[] TestSpeeds = new[]
        {
            30f, // low
            100f, //mid
            200f // high
        };

        /// <summary>
        /// CarsCollided switches FixedTick from waiting for kicks to checking kick indices.
        /// TestRoundFinished is set when both cars reach End and starts the next round on the
        /// following tick.
        /// </summary>
        bool CarsCollided;
        bool SetupDone;
        bool TestRoundFinished;
        bool AllTestsDone;
        /// <summary>
        /// Car1 is always set up as the winner and Car2 as the loser.
        /// </summary>
        bool Car1IsWinner = true;

        CarProvider CarProvider;
        IBalanceDataProvider BalanceDataProvider;
        ICrashDataProvider CrashDataProvider;

        public KickIntegrationTest( CarProvider carProvider, IBalanceDataProvider balanceDataProvider, ICrashDataProvider crashDataProvider ) {
            this.CarProvider = carProvider;
            this.BalanceDataProvider = balanceDataProvider;
            this.CrashDataProvider = crashDataProvider;
        }

        public void Initialize() {

            // Fixes the crash balance, the named crash and the Middle weight class values, so each
            // round uses the same crash parameters.
            BalanceDataProvider.CrashBalanceData = new CrashBalanceValues();
            CrashDataProvider.ManuallyChooseCrash("override_crash");
            CrashDataProvider.DynamicCrashValues = new DynamicCrashValues(ImpactForceCar1, ImpactForceCar2,
                WeightClass.Middle, BalanceDataProvider.WeightclassBalanceData[WeightClass.Middle.ToString()]);

            CrashDataProvider.DynamicCrashValues.WeightClassBalanceData.SumInfluence = OverrideSumInfluence;
            CrashDataProvider.DynamicCrashValues.WeightClassBalanceData.DifferenceInfluence = OverrideDiffInfluence;
            CrashDataProvider.DynamicCrashValues.WeightClassBalanceData.Dividend = OverrideDividend;

            FindStartPositions();
            LoadStartingCarInfo();
            // SetupAndStartCrash is passed as the completion action because it needs both Car1 and
            // Car2 assigned.
            LoadCurrentlySelectedCarAssets(SetupAndStartCrash);
        }

        void LoadCurrentlySelectedCarAssets(Action finishAction) {
            // The loads are chained: the enemy load starts only after the player car is loaded and
            // cached, and finishAction runs after both.
            LoadCarAsset(Car1AssetId.ToString(), CarProvider.CarRole.Player).ContinueWith(delegate (Task x) {

                Car1 = ShowAndGetCarByRole(CarProvider.CarRole.Player);

                LoadCarAsset(Car2AssetId.ToString(), CarProvider.CarRole.Enemy).ContinueWith(delegate (Task y) {

                    Car2 = ShowAndGetCarByRole(CarProvider.CarRole.Enemy);

                    finishAction();
                });
            });
        }

        void LoadStartingCarInfo() {
            Car1AssetId = AvailableCars.Annihilator_Level_0;
            Car2AssetId = AvailableCars.Annihilator_Level_0;
        }

        void FindStartPositions() {
            StartPositionCar1 = GameObject.Find("StartPosition1").transform;
            StartPositionCar2 = GameObject.Find("StartPosition2").transform;
        }

        string GetCarIdFromAssetId(string assetId)
        {
            const char CAR_ID_SEARCH_DELIMITER = '_';
            return assetId.Split(CAR_ID_SEARCH_DELIMITER)[0];
        }

        Task LoadCarAsset(string assetId, CarProvider.CarRole role) {
            // Any car already in the role is removed, so each round loads fresh instances.
            if( CarProvider.HasCar( role ) ) {
                CarProvider.RemoveCar( role );
            }

            var carConfig = JsonUtils.ToObject<CarConfig>( DummyCarConfig.GetJson(BalanceDataProvider) );
            carConfig.AssetId = assetId;
            // Annihilator_Level_0 gives the car id Annihilator.
            carConfig.CarId = GetCarIdFromAssetId(assetId);
            return CarProvider.LoadCar( role, carConfig );
        }

        Car ShowAndGetCarByRole(CarProvider.CarRole role) {
            CarProvider.ShowCar( role );
            return CarProvider.GetCar( role );
        }

        void SetupAndStartCrash() {
            SetupCarForCrash(Car1, StartPositionCar1, TestSpeeds[CurrentSpeedIndex], Car1IsWinner);
            SetupCarForCrash(Car2, StartPositionCar2, TestSpeeds[CurrentSpeedIndex], !Car1IsWinner);
            // Set last, so FixedTick only begins once both cars are placed and in the crash
            // strategy.
            SetupDone = true;
        }

        void SetupCarForCrash(Car car, Transform startPos, float speed, bool isWinner) {
            AlignCarWithTargetTransform(car.Model, car.View, startPos);
            car.Model.SpeedBase = speed;
            car.Model.IsWinner = isWinner;

            car.Controller.SetStrategy(CarStrategyId.Crash);
        }

        void AlignCarWithTargetTransform(ICarModel_Writeable carModel, CarView carView, Transform targetTransform) {
            // The view is moved first and the model values are copied from it, so the model's
            // position, rotation and direction match the view.
            carView.transform.position = targetTransform.position;
            carView.transform.rotation = targetTransform.rotation;

            carModel.Position = carView.transform.position;
            carModel.CarTransform.rotation = carView.transform.rotation;
            carModel.Direction = carView.transform.forward;
        }

        void SetupNextTestRoundOrSetToFinish() {
            // Stops ticking while the next round loads.
            SetupDone = false;

            // Speed indices run 0, 1, 2. Only after index 2 does the car pair change, and the
            // speed index goes back to 0.
            if (CurrentSpeedIndex < TestSpeeds.Length - 1)
            {
                CurrentSpeedIndex++;
            } 

            else 
            {
                CurrentSpeedIndex = 0;
                
                // Compares each enum's integer value with the member count minus one, which
                // assumes consecutive values starting at 0.
                bool isLastCar1 = ((int)Car1AssetId == System.Enum.GetNames(typeof(AvailableCars)).Length - 1) ? true : false;
                bool isLastCar2 = ((int)Car2AssetId == System.Enum.GetNames(typeof(AvailableCars)).Length - 1) ? true : false;

                // Car1 steps through the cars for a fixed Car2, then resets while Car2 advances.
                // With N cars that is N×N pairs at three speeds, so 3N² rounds, or 12 when N is 2.
                if (isLastCar1 && isLastCar2)
                {
                    AllTestsDone = true;
                }

                else if (isLastCar1 && !isLastCar2)
                {
                    Car1AssetId = AvailableCars.Annihilator_Level_0;
                    Car2AssetId = Car2AssetId + 1;
                }

                else
                {
                    Car1AssetId = Car1AssetId + 1;
                }
            }  

            if(AllTestsDone)
            {
                IntegrationTest.Pass();
            }
            else
            {
                // Both flags are cleared before reloading so the new round starts in the
                // pre-collision phase.
                TestRoundFinished = false;
                CarsCollided = false;
                LoadCurrentlySelectedCarAssets(SetupAndStartCrash);
            }
        }

        void CheckIfCarsCollided() {
            // The as-cast yields null if the active view strategy is not a CarViewCrashStrategy,
            // so this relies on SetStrategy(Crash) having taken effect.
            CarViewCrashStrategy player = Car1.View.ActiveStrategy as CarViewCrashStrategy;
            CarViewCrashStrategy enemy = Car2.View.ActiveStrategy as CarViewCrashStrategy;

            if (DEBUG)
            {
                Debug.Log("Player Strategy: " + player.CurrentStateId + " / Enemy Strategy: " + enemy.CurrentStateId);
            }

            // A collision counts only once both cars are in either kick state.
            if ((player.CurrentStateId == CarCrashStateId.WinnerKick) || (player.CurrentStateId == CarCrashStateId.LoserKick))
            {
                if ((enemy.CurrentStateId == CarCrashStateId.WinnerKick) || (enemy.CurrentStateId == CarCrashStateId.LoserKick))
                {
                    CarsCollided = true;
                }
            }        
        }

        void CheckIfTestRoundIsFinished() {
            CarViewCrashStrategy player = Car1.View.ActiveStrategy as CarViewCrashStrategy;
            CarViewCrashStrategy enemy = Car2.View.ActiveStrategy as CarViewCrashStrategy;

            // The round ends only when both cars have reached End.
            if (player.CurrentStateId == CarCrashStateId.End && enemy.CurrentStateId == CarCrashStateId.End)
            {
                TestRoundFinished = true;
            }
        }

        void TestForCorrectStates()
        {
            CarViewCrashStrategy player = Car1.View.ActiveStrategy as CarViewCrashStrategy;
            CarViewCrashStrategy enemy = Car2.View.ActiveStrategy as CarViewCrashStrategy;

            // Crash States:
            if ((player.CurrentStateId == CarCrashStateId.WinnerKick) && (enemy.CurrentStateId == CarCrashStateId.LoserKick))
            {
                return;
            }
            if ((player.CurrentStateId == CarCrashStateId.LoserKick) && (enemy.CurrentStateId == CarCrashStateId.WinnerKick))
            {
                return;
            }
            // A car still kicking while the other has reached End is accepted, in either order.
            if ((player.CurrentStateId == CarCrashStateId.WinnerKick) || (player.CurrentStateId == CarCrashStateId.LoserKick))
            {
                if (enemy.CurrentStateId == CarCrashStateId.End)
                {
                    return;
                }
            }
            if ((enemy.CurrentStateId == CarCrashStateId.WinnerKick) || (enemy.CurrentStateId == CarCrashStateId.LoserKick))
            {
                if (player.CurrentStateId == CarCrashStateId.End)
                {
                    return;
                }
            }
            // Any other pairing passes only if both cars share the same state id.
            if (player.CurrentStateId != enemy.CurrentStateId)
            {
                IntegrationTest.Fail("Cars are in different states! PlayerState: " + player.CurrentStateId + " EnemyState: " + enemy.CurrentStateId);
            }
        }

        void TestForAllCollisionConditions() {
            TestIfCorrectKickWasAcitvatedForCar(Car1, Car1LastKickIndex);
            // The stored index is updated after each check, so every tick is compared with the
            // tick just before it.
            Car1LastKickIndex = Car1.View.KickController.CurrentKickIndex;

            TestIfCorrectKickWasAcitvatedForCar(Car2, Car2LastKickIndex);
            Car2LastKickIndex = Car2.View.KickController.CurrentKickIndex;
        }

        void TestIfCorrectKickWasAcitvatedForCar(Car testCar, int lastIndex)
        {
            // The index may stay the same or rise by exactly one per tick. With a last index of 2,
            // a current index of 3 passes, while 4 or 1 fails.
            if (testCar.View.KickController.CurrentKickIndex == lastIndex)
            {
                return;
            }
            else if (testCar.View.KickController.CurrentKickIndex - 1 == lastIndex)
            {
                return;
            }
            else
            {
                IntegrationTest.Fail("Kicks were not fired correctly.");
            }
        }


        public void FixedTick( )
        {
            if ( !SetupDone ) {
                return;
            }

            // Both cars are advanced before any check reads their states.
            Car1.Update();
            Car2.Update();

            // The state pairing is checked on every tick, including before the collision.
            TestForCorrectStates();
            if (!CarsCollided)
            {
                CheckIfCarsCollided();
            }
            else
            {
                TestForAllCollisionConditions();
            }

            // When the finish is detected on this tick, the next round is started on the following
            // tick.
            if(!TestRoundFinished)
            {
                CheckIfTestRoundIsFinished();
            }
            else
            {
                SetupNextTestRoundOrSetToFinish();
            }
        }
    }
}
