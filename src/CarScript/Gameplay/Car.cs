/*
 * Ties one car's model, controller, view and optional AI together. The constructor only stores
 * injected services. Setup then does several things: it builds the model once, creates a fresh
 * controller, binds the view, applies the account's saved config, and copies size, bounds
 * direction and crash point from the view into the model. Once SetupComplete is set, Update drives
 * the controller, then the view, then the AI when it is enabled. Reset and UpdateCarConfig rerun
 * the same setup on the existing model, and Crash hands control to the crash strategies of the
 * controller and the view.
 */
using System.Collections;
using Crashers.PowerUps;
using Happy.Messages;
using UnityEngine;
using Zenject;
using Foundation;
using Debug = UnityEngine.Debug;
using Happy.Extensions;

namespace Crashers
{
    public class Car
    {
        /// <summary>
        /// Zenject factory that builds a Car from a CarConfig; the container supplies the other
        /// constructor arguments.
        /// </summary>
        public class Factory : Factory<CarConfig, Car>
        {
        }

        /// <summary>
        /// Created by the first SetupCar call and kept across Reset; Detach clears it.
        /// </summary>
        public ICarModel_Writeable Model;
        public CarProvider CarProvider;
        public CarController Controller;
        public CarView View;
        public UserAccount userAccount;

		/// <summary>
		/// Top speed handed out through CarMaxSpeed and Timing; it is a constant and is not read
		/// from the car's stats.
		/// </summary>
		public const float CAR_MAX_SPEED = 65;

        CarConfig _carConfig;

        /// <summary>
        /// Config the model is built from on first setup, and whose CarId picks the crash sound.
        /// The account override in SetupCar changes Model.Config, not this value.
        /// </summary>
        CarConfig CarConfig
        {
            get { return _carConfig; }
            set { _carConfig = value; }
        }

        CarController.Factory CarControllerFactory;
        ICarAIFactory CarAIFactory;
        ICarAI AI;
        IAudioController AudioController;
        PowerUpFactory PowerUpFactory;
        CarAnimation CarAnimation;
        /// <summary>
        /// Set by Setup only after SetupCar returns, so Update skips a car whose setup has not
        /// finished or has thrown.
        /// </summary>
        bool SetupComplete;

        public UnityEngine.Bounds Bounds
        {
            get { return View.Bounds; }
        }

        // WARNING: Returns expansive struct
        public CarTimingData Timing
        {
            get
            {
                // Reads CarAnimation, which SetupCarAnimation assigns only for the Player role, so
                // this needs a player car that has been set up.
                var result = new CarTimingData();
				result.CarMaxSpeed = CAR_MAX_SPEED;
                // The lane shift uses transition index 1 scaled by the lane-shift multiplier; for
                // example, a 0.4 s transition with multiplier 1.5 gives 0.6 s. Index 2 below is
                // scaled the same way for the move back to center.
                result.MoveToLaneTime = CarAnimation.AnimationSettings.Transitions[1].Duration * CarAnimation.LaneShiftDurationMultiplier;
                result.OutOfControlTimeOnLaneTime = CarAnimation.AnimationSettings.Modifiers[0].Duration;
                result.InControlOnLaneTime = 0.0f;
                result.MoveToCenterTime = CarAnimation.AnimationSettings.Transitions[2].Duration * CarAnimation.LaneShiftDurationMultiplier;
                result.OutOfControlOnCenterTime = 0.0f;
                return result;
            }
        }

		public float CarMaxSpeed
		{
			get { return CAR_MAX_SPEED;  }
		}

        public CarAnimationController AnimationController
        {
            get { return View.AnimationController; }
        }

        public Car(CarConfig carConfig, CarController.Factory carControllerFactory, CarProvider carProvider, ICarAIFactory carAIFactory, 
            PowerUpFactory powerUpFactory, IAudioController audioController, IHappyMessengerHub messengerHub, IBalanceDataProvider balanceDataProvider,
            UserAccount userAccount)
        {
            CarConfig = carConfig;
            CarControllerFactory = carControllerFactory;
            CarProvider = carProvider;
            CarAIFactory = carAIFactory;
            PowerUpFactory = powerUpFactory;
            AudioController = audioController;
            this.userAccount = userAccount;
        }

        /// <summary>
        /// Finalizer that stops an enabled AI; after Detach the Model is null, so nothing is
        /// called.
        /// </summary>
        ~Car()
        {
            if (Model != null && Model.AIEnabled)
            {
                AI.StopAI();
            }
        }

        /// <summary>
        /// Per-frame entry point. The order is the controller (which also updates the model), then
        /// the view, then the AI.
        /// </summary>
        public void Update()
        {
            if (SetupComplete)
            {
                Controller.Update();
                View.UpdateView();

                if (Model.AIEnabled)
                {
                    AI.UpdateAI();
                }
            }
        }

        /// <summary>
        /// The new config goes on the model before Reset so the rebuilt controller sees it.
        /// SetupCar can still replace it with the account's stored config for the same CarId.
        /// </summary>
        public void UpdateCarConfig(CarConfig config)
        {
            CarConfig = config;
            Model.Config = config;
            Reset();
        }

        /// <summary>
        /// Must run before Update, Reset or any strategy call, since those use the Model,
        /// Controller and View that SetupCar assigns.
        /// </summary>
        public void Setup(CarView view, CarProvider.CarRole role)
        {
            SetupCar(view, role);
            SetupComplete = true;
        }

        /// <summary>
        /// Drops the references to view, model and AI; Controller and SetupComplete are left
        /// unchanged.
        /// </summary>
        public void Detach()
        {
            View = null;
            Model = null;
            AI = null;
        }

        /// <summary>
        /// Needs a completed Setup. The view and model are reset first and the AI is stopped.
        /// SetupCar then runs again with the same model, which gives a new controller and re-reads
        /// the account config and the view measurements.
        /// </summary>
        public void Reset()
        {
            View.ResetCarView();
            Model.Reset();

            if (Model.AIEnabled)
            {
                AI.StopAI();
            }

            SetupCar(View, Model.Role);

            // Only the player car has a CarAnimation. It goes back to the Idle transition unless
            // it is already there, then its animation is reset.
            if (Model.Role == CarProvider.CarRole.Player)
            {
                if (CarAnimation.ActiveTransitionId != RaceConstants.TransitionId.Idle)
                {
                    CarAnimation.GoToTransition(RaceConstants.TransitionId.Idle,false);
                }
                CarAnimation.ResetAnimation();
            }

            // Calls Freeze(true) on the transform of the asset root that CarProvider holds for
            // this role.
            var assetRoot = CarProvider.GetAssetRootOfCar(Model.Role);
            assetRoot.transform.Freeze(true);
        }

        public void SetStrategy(CarStrategyId strategyId)
        {
            Controller.SetStrategy(strategyId);
        }

        /// <summary>
        /// Shared by Setup and Reset. The model is created only on the first call, but a new
        /// controller is made on every call.
        /// </summary>
        void SetupCar(CarView view, CarProvider.CarRole role)
        {
            if (Model == null)
            {
                Model = SetupCarModel(role, view);
            }

            Controller = SetupCarController();

            View = view;
            // View.Setup runs before the account config below is applied, so it gets the model's
            // config as it stood before the override.
            View.Setup(Model, userAccount);
            View.transform.root.position = Model.Position;

            // When the account holds a config for this CarId, it replaces the model's config;
            // otherwise the current one stays.
            var accountCarConfig = userAccount.GetCarConfig(Model.Config.CarId);
            if (accountCarConfig != null)
            {
                Model.Config = accountCarConfig;
            }
            
            if (Model.Role == CarProvider.CarRole.Player)
            {
                SetupCarAnimation();
            }

            // These copy measurements from the view, so they must come after the view is assigned
            // and set up.
            SetCarSize();
            SetBoundsCenterDirection();
            SetCrashPointLocalPosition();
        }

        /// <summary>
        /// Builds the model from CarConfig with wheels enabled, and points its transform and pivot
        /// fields at the same transforms the view uses.
        /// </summary>
        CarModel SetupCarModel(CarProvider.CarRole role, CarView view)
        {
            var model = new CarModel(PowerUpFactory, CarConfig, role, userAccount);
            model.WheelsEnabled = true;
            model.CarTransform = view.transform;
            model.CarPivot = view.CarPivot;
            model.FrontPivot = view.FrontPivot;
            model.BackPivot = view.BackPivot;
            model.BodyPivot = view.BodyPivot;
            return model;
        }

        CarController SetupCarController()
        {
            return CarControllerFactory.Create(Model);
        }

        /// <summary>
        /// Takes the CarAnimation component from the view and initialises it with the config's
        /// animation settings name. If that name is null or empty, "CarAnimation_Default" is used.
        /// The lane-shift multiplier comes from the stats.
        /// </summary>
        void SetupCarAnimation()
        {
            CarAnimation = View.GetComponent<CarAnimation>();
            var carAnimationSettings = Model.Config.CameraAnimationSettings;
            if (string.IsNullOrEmpty(carAnimationSettings))
            {
                carAnimationSettings = "CarAnimation_Default";
            }
            CarAnimation.InitWithAnimationSettings(carAnimationSettings,Model.Config.Stats.LaneShiftDurationMultiplier);
        }

        void SetCarSize()
        {
            Model.Size = View.CarSize;
        }

        void SetBoundsCenterDirection()
        {
            Model.BoundsCenterDirection = View.BoundsCenterDirection;
        }

        void SetCrashPointLocalPosition()
        {
            Model.CrashPointLocalPosition = View.CrashPoint.localPosition;
        }

        /// <summary>
        /// Passes through to the view's animation controller; neither this call nor that controller
        /// starts the returned task.
        /// </summary>
        public Task PlayCarPornAnimation(string animation)
        {
            return View.AnimationController.PlayCarPornAnimation(animation);
        }

        public void AbortCarPornAnimation(string animationName)
        {
            View.AnimationController.AbortCarPornAnimation(animationName);
        }

        public Task PlayHideoutInAnimation()
        {
            return View.AnimationController.PlayHideoutInAnimation();
        }

        /// <summary>
        /// AIEnabled is set before CarAIFactory.Create, which makes the default factory build an
        /// OpponentCarAI. PlayerCarModel is assigned before the AI is created and set up.
        /// </summary>
        public void SetupAndEnableAI(TrackModel trackModel, ICarModel carModelToMirror)
        {
            Model.AIEnabled = true;
            Model.PlayerCarModel = carModelToMirror;

            AI = CarAIFactory.Create(Model, trackModel);
            AI.SetupAI();
        }

        /// <summary>
        /// Coroutine. If the crash controller strategy is already active, it ends at once, so
        /// repeated hits do not restart a crash.
        /// </summary>
        public IEnumerator Crash(CrashCollision collision)
        {
            if (!(Controller.ActiveStrategy is CarControllerCrashStrategy))
            {
                SetStrategy(CarStrategyId.Crash);

                // The view's strategy is read only after these two end-of-frame waits, not right
                // after SetStrategy.
                yield return new WaitForEndOfFrame();

                yield return new WaitForEndOfFrame();

                CarViewCrashStrategy crashStrategy = View.ActiveStrategy as CarViewCrashStrategy;

                // Polls once per frame until the view's crash strategy reaches WaitForCollision;
                // the force and the kick are applied only from that state.
                while (crashStrategy.CurrentStateId != CarCrashStateId.WaitForCollision)
                {
                    yield return null;
                }

                crashStrategy.CalculateAndApplyForceToCar(collision, crashStrategy.CurrentStateId);

                crashStrategy.ChangeStateToKick();

                // The sound follows CarConfig.CarId, the constructor's config, and not any account
                // override on the model.
                AudioItems wreckingBallItem = GetWreckingBallAudioItemFromId(CarConfig.CarId);

                AudioController.Play(wreckingBallItem, View.transform);
                // The glass impact plays with no transform and a value of 0.3; the shards sound is
                // attached to the car's transform.
                AudioController.Play(AudioItems.Crash_Glass_Impact1, null, 0.3f);
                AudioController.Play(AudioItems.Wreckingball_Shards, View.transform, 1f, 0.3f);
            }
        }

        /// <summary>
        /// Maps a car id to its impact sound. SquadCar gets its own sound, while APC, Twister, Plow
        /// and Towmeister share the heavy one. Any other id, including null, gets the default.
        /// </summary>
        AudioItems GetWreckingBallAudioItemFromId(string carId)
        {
            switch(carId)
            {
                case ("SquadCar"):
                {
                    return AudioItems.Wreckingball_Impact_Squad;
                }
                case ("APC"):
                case ("Twister"):
                case ("Plow"):
                case ("Towmeister"):
                {
                    return AudioItems.Wreckingball_Impact_Heavy;
                }

                default:
                {
                    return AudioItems.Wreckingball_Impact;
                }
            }
        }

        /// <summary>
        /// Used by CarAnimationController to pick the presentation camera; any role other than
        /// Player or Enemy throws NotImplementedException.
        /// </summary>
        public static CameraRole CarRoleToCameraRole(CarProvider.CarRole carRole)
        {
            switch (carRole)
            {
                case CarProvider.CarRole.Player:
                    return CameraRole.CarPornPlayer;
                case CarProvider.CarRole.Enemy:
                    return CameraRole.CarPornEnemy;
                default:
                    throw new System.NotImplementedException("Unsupported car role " + carRole);
            }
        }
    }
}
