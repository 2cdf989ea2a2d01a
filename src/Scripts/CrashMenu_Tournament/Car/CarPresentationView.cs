/*
 * Shows the player's car in a menu scene, spins it on its own or by drag input, and swaps cars
 * through coroutine transitions. For a swap, a wrecking ball crashes the current car, the next car
 * is loaded under the preview role and driven in, and it is then promoted to the player role.
 * ShowCar and UpgradeCar only record CarToShow while a transition runs. When a transition ends it
 * compares CarToShow again and starts another one if needed, so requests made in quick succession
 * collapse to the latest. The hide step's Task waits on CrashFinished, which only the
 * CrashFinishedMsg handler completes.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Serialization;
using Zenject;
using Happy.ApplicationStates.Messages;
using Happy.Messages;
using Foundation;
using Feedback = Happy.Feedback_.Feedback;
using Crashers.Messages;

namespace Crashers
{
	public class CarPresentationView : MonoBehaviour
	{
		private readonly string LOG_TAG = "CarPresentationView";
        /// <summary>
        /// Animator state that the presentation animator plays once a new car arrives.
        /// </summary>
        private const string IDLE_LOOP_ANIM = "Idle";

		[Inject] private CarProvider CarProvider;
		[Inject] private ICameraManager CamManager;
		[SerializeField] private Transform CarPositionObject;
        [Inject] private ICrashDataProvider CrashDataProvider;
		[Inject] private Happy.Messages.IHappyMessengerHub MessengerHub;
        [Inject] private IAudioController AudioController;
        [Inject] private IBalanceDataProvider BalanceDataProvider;
        [Inject]private Happy.EffectSystem.IEffectProvider EffectProvider;
        [Inject] private IUnlockSystem<UnlockId> UnlockSystem;		

		[Inject] private UserAccount UserAccount;
        
        private Animator CarTransitionAnimator;
        
        /// <summary>
        /// Turns drag speed into spin speed: a drag delta of (0,2,0) at deltaTime 0.02 is 100
        /// degrees/s, and times 0.3 that gives 30 degrees/s.
        /// </summary>
        [SerializeField] private float UserInputRotationMultiplier = 0.3f;
        /// <summary>
        /// SmoothDamp time for CurrentCarRotation to ease back to CarRotationPerSecond after
        /// auto-rotation resumes.
        /// </summary>
        [SerializeField] private float UserInputRotationDampeningTime = 0.5f;
        [SerializeField] private Transform CarRotationTransform;
		/// <summary>
		/// True means Update spins the car; false hands rotation to RotateBy and the stop logic in
		/// Update.
		/// </summary>
		private bool RotateCar = true;
        /// <summary>
        /// Euler degrees per second for auto-rotation; ContinueRotation may flip its sign.
        /// </summary>
        [SerializeField] private Vector3 CarRotationPerSecond;
        private bool AllowCarShow = true;
		/// <summary>
		/// Seconds counted on stopped frames with no drag before the carried-over spin is cleared.
		/// </summary>
		public float StopCarRotationAfterSeconds = 0.1f;

		[SerializeField] private CarPresentationViewCamera PresentationCamera;
        [FormerlySerializedAs("CrashCamera")][SerializeField] private Camera Camera;
        [SerializeField] private Animator CameraAnimator; 

        [SerializeField] private Transform WreckBallTransform;
        [SerializeField] private Animator WreckingBall;
        [SerializeField] private Transform CarPositionOutsideTransform;
		[SerializeField] private GameObject BuyCarEffect;
        
        /// <summary>
        /// Wreck ball pose captured in Init and restored before every swing.
        /// </summary>
        private Vector3 WreckBallInitialPosition;
		private Quaternion WreckBallInitialRotation;
        private Car ShownCar;
        /// <summary>
        /// Original parent of the car's asset root, restored when the car is disconnected or the
        /// old car is removed.
        /// </summary>
        private Transform ShownCarParent;

		/// <summary>
		/// Latest requested config; each transition reads it at the end to decide whether to chain
		/// another.
		/// </summary>
		private CarConfig CarToShow;
		private CarConfig CarDirection;

        /// <summary>
        /// Blocks overlapping transitions; CleanUp also clears it.
        /// </summary>
        private bool Transitioning;
        /// <summary>
        /// Completion signal for the hide Task, finished when a CrashFinishedMsg arrives.
        /// </summary>
        private FinishableAction CrashFinished;
		/// <summary>
		/// Current spin speed in degrees per second, fed by drags and eased back by SmoothDamp.
		/// </summary>
		private Vector3 CurrentCarRotation = new Vector3();
		private Vector3 CurrentCarRotationDampVelocity = new Vector3();
        /// <summary>
        /// Last non-zero drag speed, which ContinueRotation uses to pick the spin direction.
        /// </summary>
        private Vector3 LastDeltaPerSecond = new Vector3();
        /// <summary>
        /// Set by Update and cleared by every RotateBy call, so finding it still set means a whole
        /// frame passed without drag input.
        /// </summary>
        private bool ResetCurrentCarRotationNextFrame = false;

		private HappyMessageSubscriptionToken CrashFinishedToken;
		/// <summary>
		/// While true, the next non-zero drag replaces CurrentCarRotation instead of blending into
		/// it.
		/// </summary>
		private bool FirstDrag = true;

		private HappyMessageSubscriptionToken BuyPowerUpSuccessfullToken;
		private float ConsecutiveStoppingTime;


		private HappyMessageSubscriptionToken BuyCarToken;
        
		enum Target { In, Out }
		enum Direction { Left, Right }

		[PostInject]
        private void Init()
        {
            // Registers the scene camera and makes its role the active one before any car is
            // shown.
            CamManager.RegisterCamera(Camera, CameraRole.UI_Hideout);
            CamManager.SetActiveCameraRole(CameraRole.UI_Hideout);    
                    
            CrashFinished = new FinishableAction();
                        
            WreckBallInitialPosition = WreckBallTransform.localPosition;
            WreckBallInitialRotation = WreckBallTransform.localRotation;     

			// The unlock state gives the starting value; DisableCarShow and EnableCarShow can
			// change it later.
			AllowCarShow = UnlockSystem.IsUnlocked(UnlockId.ShowCarAllowed);       

			ConnectEvents();
        }

		private void ActivateCarBuyEffect(BuyCarMsg.Success obj)
		{
			// Turning the effect off and then on restarts its enable-time behaviour, even if it
			// was still active from an earlier purchase.
			BuyCarEffect.SetActive(false);
			BuyCarEffect.SetActive(true);
		}


		private void FinishCarTransition(CrashFinishedMsg obj)
		{
			// Completing CrashFinished lets the hide Task in Co_HideCurrentCar end.
			CrashFinished.OnFinish();
		}

		/// <summary>
		/// Null while no car is shown.
		/// </summary>
		public CarConfig CurrentCarConfig
		{
			get 
			{
				if(ShownCar != null)
					return ShownCar.Model.Config;
				else
					return null;
			}
		}

		/// <summary>
		/// Hands rotation to RotateBy and makes the first drag set the speed directly.
		/// </summary>
		public void StopRotation()
		{
			RotateCar = false;
			FirstDrag = true;
		}

		/// <summary>
		/// Resumes auto-rotation with a fresh SmoothDamp velocity and keeps whichever spin
		/// direction lies closer to the last drag. For example, with CarRotationPerSecond (0,20,0)
		/// and LastDeltaPerSecond (0,-50,0), dRot is 70 and dInvRot is 30, so the direction flips
		/// to (0,-20,0).
		/// </summary>
		public void ContinueRotation()
		{
			RotateCar = true;
			CurrentCarRotationDampVelocity = Vector3.zero;

			float dRot = Vector3.Distance(LastDeltaPerSecond, CarRotationPerSecond);
			float dInvRot = Vector3.Distance(LastDeltaPerSecond, -CarRotationPerSecond);
			if(dRot>dInvRot)
			{
				CarRotationPerSecond*=-1;
			}
		}

		/// <summary>
		/// Applies the drag delta at once and blends its speed into CurrentCarRotation, so the spin
		/// carries on when auto-rotation resumes.
		/// </summary>
		public void RotateBy(Vector3 delta)
		{
			// Update calls this with a zero delta; those calls must not reset the stop timer or
			// overwrite the last drag speed.
			if(delta != Vector3.zero)
            {
				ConsecutiveStoppingTime = 0;
            }
            if(delta != Vector3.zero)
            {
				LastDeltaPerSecond = delta/Time.deltaTime;
            }
			ResetCurrentCarRotationNextFrame = false;
			CarRotationTransform.Rotate(delta);
			// Blend weight: with deltaTime 0.02 it is 0.16, and on the first drag it is 1, which
			// replaces the old speed.
			float dragAdoptionSpeed = !FirstDrag ? Mathf.Clamp01(Time.deltaTime * 8): 1;
			if(delta != Vector3.zero)
			{
				FirstDrag = false;
			}
			// Example: with speed (0,10,0), delta (0,1,0), dt 0.02, weight 0.16 and multiplier
			// 0.3, the result is 10*0.84 + 50*0.3*0.16 = 10.8.
			CurrentCarRotation = CurrentCarRotation*(1-dragAdoptionSpeed) + delta/Time.deltaTime * UserInputRotationMultiplier*dragAdoptionSpeed;
		}

		private void Update()
		{
			//Rotate the Car Automatically
			if(RotateCar)
			{
                // Eases the speed toward the configured auto-rotation, starting from whatever drag
                // speed was left.
                CurrentCarRotation = Vector3.SmoothDamp(CurrentCarRotation, CarRotationPerSecond, ref CurrentCarRotationDampVelocity, UserInputRotationDampeningTime);
				CarRotationTransform.Rotate(CurrentCarRotation * Time.deltaTime);
			}
			else
			if(ResetCurrentCarRotationNextFrame)
			{
				// A zero delta decays the speed by (1 - weight) and clears the flag, so this
				// branch and the else branch below alternate frames while no drag arrives.
				RotateBy(Vector3.zero);
				ConsecutiveStoppingTime += Time.deltaTime;
				// Once the stop time passes the threshold, the leftover spin is dropped and the
				// next drag sets the speed from scratch.
				if(ConsecutiveStoppingTime > StopCarRotationAfterSeconds)
				{
					CurrentCarRotation = Vector3.zero;
					FirstDrag = true;
				}
			}
			else
			{
				ResetCurrentCarRotationNextFrame = true;
			}

			//Update Car Model
			if(ShownCar != null)
			{
				// The car model is updated from here each frame.
				ShownCar.Update();
			}        
		}

		public UnityEngine.Vector3 CarPosition
		{
			get { return CarPositionObject.position; }
		}

        public void DisableCarShow()
        {
            AllowCarShow = false;
        }

        public void EnableCarShow()
        {
            AllowCarShow = true;   
        }

		/// <summary>
		/// The instant path unloads the crash effects, moves the root back under its original
		/// parent and forgets the car. The other path starts the wrecking-ball hide without waiting
		/// for it, and ShownCar stays set.
		/// </summary>
		public void DisconnectCar(bool instant = false)
		{
			if(ShownCar != null)
			{
				if(instant)
				{
					CarProvider.CarRole role = ShownCar.Model.Role;
					CarProvider.UnloadCrashEffects(role);
					MoveCarOutsideScreen(role);
					Transform CarRoot = CarProvider.GetAssetRootOfCar(role).transform;
					CarRoot.SetParent(ShownCarParent);

					ShownCar = null;
				}
				else
				{
					TaskManager.StartRoutine(Co_HideCurrentCar(), string.Empty);
				}
			}
		}

		/// <summary>
		/// A car with the same AssetId is updated in place when its config differs, with no
		/// transition. A request made during a transition only records CarToShow, and the running
		/// transition picks it up when it ends.
		/// </summary>
		public Task ShowCar(CarConfig carConfig)
        {
			if(!AllowCarShow)
				return Task.EmptyTask;

			CarToShow = carConfig;
			if(CurrentCarConfig != null && CurrentCarConfig.AssetId == carConfig.AssetId)
			{
				if(!CurrentCarConfig.Equals(carConfig))
				{
					CarProvider.UpdateCarConfig(CarProvider.CarRole.Player, carConfig);
				}
				
				return Task.EmptyTask;
			}
			else			
			if(!Transitioning)
			{
				return Task.StartCoroutineAsTask(Co_PlayNextCarTransition(), string.Empty);
			}
            return Task.EmptyTask;
        }

		/// <summary>
		/// A car with the same AssetId is left as it is and CarToShow is not updated. Otherwise the
		/// upgrade effect swaps the car without the wrecking ball.
		/// </summary>
		public Task UpgradeCar(CarConfig carConfig)
		{
			if(CurrentCarConfig != null && CurrentCarConfig.AssetId == carConfig.AssetId)
            {
				return Task.EmptyTask;
            }
			else
			{
				CarToShow = carConfig;
				if(!Transitioning)
				{
					return Task.StartCoroutineAsTask(Co_UpgradeCarTransition(), string.Empty);
				}
			}
			return Task.EmptyTask;
		}

        /// <summary>
        /// Builds a collision between the car's rough collider and the wreck ball's collider at the
        /// car's crash point, then waits for the car's crash routine to finish.
        /// </summary>
        private IEnumerator TriggerCrash()
        {            
            
            var collision = new CrashCollisionData(ShownCar.View.MainBody.RoughCollider.name, WreckBallTransform.GetComponent<Collider>().name);            
            
            collision.AddContactPointOnLayer("Default", ShownCar.View.CrashPoint.position );

            var cc = new CrashCollision(collision);
            
            yield return TaskManager.StartRoutine(ShownCar.Crash(cc), string.Empty);
        }

        
        /// <summary>
        /// Arms the ball so the crash starts halfway down its swing, then waits for CrashFinished
        /// before hiding the ball again.
        /// </summary>
        private IEnumerator Co_HideCurrentCar()
        {
            ShownCar.View.AnimationController.StopHideoutSpecialAnimation();
            Task crash = new Task(()=>
			{
				FinishableAction wreckingBallHit = new FinishableAction();
                wreckingBallHit.EventActionFinished += () => { TaskManager.StartRoutine(TriggerCrash(), string.Empty); };
                
				// If more than one behaviour has this Id, the last one found is used.
				StateEnteredFinishableAction[] states = WreckingBall.GetBehaviours<StateEnteredFinishableAction>();
                StateEnteredFinishableAction stateToUse = null;
				foreach(StateEnteredFinishableAction state in states)
                {
					if(state.Id == "BallHalfwayDown")
                    {
						stateToUse = state;
                    }
                }
                stateToUse.FinishableAction = wreckingBallHit;
                
                PrepareCrashData();
                AudioController.Play(AudioItems.Wreckingball_Swoosh);
				WreckingBall.SetTrigger("BallDown");                
			}, CrashFinished, TaskStrategy.MainThread);

			crash.ContinueWith((t)=> 
			{ 
				WreckBallTransform.gameObject.SetActive(false);
			});
			crash.Start();
            yield return crash.WaitInCoroutine();

			yield return null;
        }

        /// <summary>
        /// Fixes the crash inputs so the menu crash always plays the same way: the player's force
        /// is 0, the enemy's force is 132, MaxBaseIF is 100, the car loses and the named crash is
        /// chosen.
        /// </summary>
        private void PrepareCrashData()
        {
			ShownCar.Model.CrashPointReachedNextFrame = true;
			WeightClass weightClass = ShownCar.Model.WeightClass;
			// Balance data is looked up by the weight class enum's name.
			var weightClassData =BalanceDataProvider.WeightclassBalanceData[weightClass.ToString()]; 
			CrashDataProvider.DynamicCrashValues = new DynamicCrashValues(1, 1, weightClass, weightClassData);
			CrashDataProvider.DynamicCrashValues.PlayerImpactForce = 0;
            CrashDataProvider.DynamicCrashValues.EnemyImpactForce = 132;
		    CrashDataProvider.DynamicCrashValues.WeightClassBalanceData.MaxBaseIF = 100;
            ShownCar.Model.IsWinner = false;   

		    CrashDataProvider.ManuallyChooseCrash("HideoutCrash_01");

			// The ball is reset to its captured pose so each swing starts from the same place.
			WreckBallTransform.localRotation = WreckBallInitialRotation;
			WreckBallTransform.localPosition = WreckBallInitialPosition;
            WreckBallTransform.gameObject.SetActive(true);

            // The car's own model fills the opposite-car slot.
            ShownCar.Model.OppositeCarModel = ShownCar.Model;
        }

        /// <summary>
        /// Hides the current car, brings the next one in under the preview role, removes the old
        /// player car, then promotes the preview car to player.
        /// </summary>
        private IEnumerator Co_PlayNextCarTransition()
        {
            Transitioning = true;
			Car oldCar = ShownCar;
			if(ShownCar!=null)
			{
				yield return TaskManager.StartRoutine(Co_HideCurrentCar(), string.Empty);
			}

			CarProvider.CarRole usedRole = CarProvider.CarRole.PreviewPlayer;
			// If the player-role car is already the requested car (same AssetId and CarId), it is
			// re-roled to preview instead of being loaded again. oldCar is cleared so it is not
			// removed later.
			if(ActivePlayerCarEqualNewCar())
			{	
				CarProvider.ChangePlayerRoleToPreview();
				// InitShownCar would record the root's current parent, which is the presentation
				// anchor, so the saved original parent is put back.
				Transform root = ShownCarParent;
	            InitShownCar(usedRole);
				ShownCarParent = root;
				oldCar = null;
								
			}
			else
            {
				yield return TaskManager.StartRoutine(Co_LoadAndInstantiateNextCar(), string.Empty);
            }
            CarProvider.ShowCar(usedRole);
			PresentationCamera.StartTransition(ShownCar.View.CarPresentationCameraType);
			ShownCar.View.CarPornAnimator.Play(IDLE_LOOP_ANIM);

			CameraAnimator.SetTrigger("StartCarIn");
			

			// Waits for the drive-in animation before the old car is removed.
			yield return ShownCar.View.AnimationController.PlayHideoutInAnimation().WaitInCoroutine();

			if(oldCar!=null)
			{
				// The old view goes back to its original parent before its player role is removed.
				oldCar.View.transform.SetParent(ShownCarParent);
				CarProvider.RemoveCar(CarProvider.CarRole.Player);
				oldCar = null;
			}
			if(usedRole == CarProvider.CarRole.PreviewPlayer)
			{
				// Promoting the preview car to player makes it the old car for the next
				// transition.
				ShownCar = CarProvider.ChangePreviewRoleToPlayer();				
			}
			Transitioning = false;
			// Chains another transition only when the latest request has a different CarId from
			// the car now shown.
			if(CarToShow!= null)
			{
				if(CarToShow.CarId!=CurrentCarConfig.CarId)
					TaskManager.StartRoutine(Co_PlayNextCarTransition(), string.Empty);
			}			
        }

		/// <summary>
		/// Yields one frame at a time until no transition is running, logging on each frame.
		/// </summary>
		public IEnumerator Co_WaitForTransition()
		{
			while(Transitioning)
			{
				Feedback.Log("Transition","Waiting for Transition");
				yield return null;
			}
			Feedback.Log("Transition","Finished Waiting for Transition");
		}

		/// <summary>
		/// True only when a player-role car exists and both its AssetId and CarId match CarToShow.
		/// </summary>
		private bool ActivePlayerCarEqualNewCar()
		{
			bool PlayerExists = CarProvider.CarProviderContainsRole(CarProvider.CarRole.Player);
			CarConfig playerCarConfig = null;
			if(PlayerExists)
				playerCarConfig = CarProvider.GetCar(CarProvider.CarRole.Player).Model.Config;

			bool ActivePlayerCarEqualNewCar = playerCarConfig != null;
			if(ActivePlayerCarEqualNewCar)
			{
				ActivePlayerCarEqualNewCar &= playerCarConfig.AssetId == CarToShow.AssetId;
				ActivePlayerCarEqualNewCar &= playerCarConfig.CarId == CarToShow.CarId;
			}
			return ActivePlayerCarEqualNewCar;
		}

		/// <summary>
		/// Expects a car to be shown already, because the effect reads oldCar.View. The new car is
		/// placed at the presentation point and the effect blends from the old view to the new one
		/// with fixed timings.
		/// </summary>
		private IEnumerator Co_UpgradeCarTransition()
		{
			Transitioning = true;
			Car oldCar = ShownCar;
			
			yield return TaskManager.StartRoutine(Co_LoadAndInstantiateNextCar(), string.Empty);
			
			CarProvider.ShowCar(CarProvider.CarRole.PreviewPlayer);
            ShownCar.View.CarAnimationMoveGroup.position = CarPositionObject.position;
			EffectCarUpgrade effect = new EffectCarUpgrade(EffectProvider);
			effect.EffectDurationMain = 1.5f;
			effect.EffectDurationIntro = 0.2f;
			effect.EffectDurationOutro = 0.2f;
			effect.EffectDirection = -1.0f;
			effect.EffectStripeWidth = 2.0f;
			effect.EffectStripeTwist = 2.0f;

			CarView newCar = CarProvider.GetCarViewOfRole(CarProvider.CarRole.PreviewPlayer);
			yield return effect.Play(oldCar.View, newCar, Camera, true).WaitInCoroutine();

			ShownCar = CarProvider.ChangePreviewRoleToPlayer();
			Transitioning = false;
			if(CarToShow!= null)
			{
				if(CarToShow.CarId!=CurrentCarConfig.CarId)
					TaskManager.StartRoutine(Co_PlayNextCarTransition(), string.Empty);
			}	
		}

		private IEnumerator Co_LoadAndInstantiateNextCar()
		{
			// A local copy, so a request that arrives during the load does not change which config
			// is loaded.
			CarConfig carToShow = CarToShow; 
			yield return CarProvider.LoadCar(CarProvider.CarRole.PreviewPlayer, carToShow).WaitInCoroutine();
            InitShownCar(CarProvider.CarRole.PreviewPlayer);
		}

		/// <summary>
		/// Makes the role's car the shown car, loads the menu crash effect, resets it, sets the
		/// hideout strategy, records the root's parent and parks the car off screen.
		/// </summary>
		private void InitShownCar(CarProvider.CarRole role)
		{
			ShownCar = CarProvider.GetCar(role);

			CarProvider.LoadCrashEffectFromSpecificCrash(role, "HideoutCrash_01");
					
            ShownCar.Reset();
			ShownCar.SetStrategy(CarStrategyId.Hideout);

			Transform CarRoot = CarProvider.GetAssetRootOfCar(role).transform;
			ShownCarParent = CarRoot.parent;
			MoveCarOutsideScreen(role);

		}

		private void MoveCarOutsideScreen(CarProvider.CarRole role)
		{
			Transform CarRoot = CarProvider.GetAssetRootOfCar(role).transform;
			// The root is reparented without keeping its world pose, and the animator is turned
			// off so it cannot override the off-screen position set next.
			CarRoot.SetParent(CarPositionObject, false);
            ShownCar.View.CarPornAnimator.enabled = false;
            if(CarPositionOutsideTransform != null)
            {
                ShownCar.View.CarAnimationMoveGroup.position = CarPositionOutsideTransform.position;   
            }
        }

        /// <summary>
        /// Needs a car to be shown.
        /// </summary>
        public Task DriveCarOut()
        {
            return ShownCar.AnimationController.PlayHideoutOutAnimation();
        }

		private void OnDestroy()
        {
            // Unity also calls OnDisable when an enabled object is destroyed, so CleanUp can run
            // twice; the CurrentCarConfig check stops the second pass from touching the car.
            CleanUp();
            DisconnectEvents();
		}

		private void OnDisable()
        {
            CleanUp();
        }

        private void CleanUp()
        {
			// Cleared so that a later ShowCar is not blocked by a transition that was cut short.
			Transitioning=false;
			if(CurrentCarConfig!=null)
			{
				DisconnectCar(true);
			}
			CamManager.UnregisterCamera(Camera);            
		}
		
		private void ConnectEvents()
		{
			// The tokens are kept so that DisconnectEvents can unsubscribe.
			CrashFinishedToken = MessengerHub.Subscribe<CrashFinishedMsg>(FinishCarTransition);
			BuyCarToken = MessengerHub.Subscribe<BuyCarMsg.Success>(ActivateCarBuyEffect);
			BuyPowerUpSuccessfullToken = MessengerHub.Subscribe<BuyPowerUpMsg.Success>(HandleBuyPowerUp);
		}

		private void HandleBuyPowerUp(BuyPowerUpMsg.Success obj)
		{
			if(ShownCar!=null) //In case the car is currently upgrading
			{
				CarProvider.UpdateCarConfig(CarProvider.CarRole.Player, UserAccount.CurrentCar);
			}

		}

		/// <summary>
		/// Switches to the account's current car only when its AssetId differs from the shown
		/// car's.
		/// </summary>
		private void UpdateCarView(UserAccountChangedMsg obj)
		{
			CarConfig currentCarConfig = obj.UserAccount.CurrentCar;

			if( ShownCar!=null && ShownCar.Model.Config.AssetId != currentCarConfig.AssetId ) 
			{
				ShowCar(currentCarConfig);
			}
		}
		
		private void DisconnectEvents()
		{
			MessengerHub.Unsubscribe<CrashFinishedMsg>(CrashFinishedToken);
			MessengerHub.Unsubscribe<BuyCarMsg.Success>(BuyCarToken);
			MessengerHub.Unsubscribe<BuyPowerUpMsg>(BuyPowerUpSuccessfullToken);
		}
	}
}
