/*
 * Drives a camera that follows one car at a time. AttachCamera registers CrashCamera under the
 * FollowCamera role, subscribes to crash, gear-shift, transition, interactable-hit and
 * crash-finished messages, and starts CameraAnimation from the car's config. The handlers turn
 * each message into a CameraAnimation transition or modifier. The position tracks the car only
 * after StartFollowingCar. A CrashFinishedMsg, or destroying the object, calls DetachCamera, which
 * drops the car and every subscription.
 */
using Happy.Feedback_;
using Happy.Messages;
using UnityEngine;
using Zenject;

namespace Crashers
{
	public class FollowCamera : ResetableTransform
	{
		const string LOG_TAG = "FollowCamera";

		[SerializeField]
		private GameObject SpeedEffect;
		[SerializeField]
		private Camera CrashCamera;
		[SerializeField]
		private CameraAnimation CameraAnimation;

		[Inject]
		private IHappyMessengerHub MessageHub;
		[Inject]
		private ICameraManager CamManager;
		[Inject]
		private IDevSettings DevSettings;

		HappyMessageSubscriptionToken TriggerBoostSubscriptionToken;
		HappyMessageSubscriptionToken TriggerCrashCameraSubscriptionToken;
		HappyMessageSubscriptionToken TriggerTransitionSubscriptionToken;
		HappyMessageSubscriptionToken TriggerTrackInteractableHitSubscriptionToken;
		HappyMessageSubscriptionToken CrashFinishedSubscription;

		ICarModel TargetCarModel;
		bool FollowTrackedCar = false;

		/// <summary>
		/// Call DetachCamera before attaching to another car. Each call makes fresh subscriptions
		/// and overwrites the stored tokens.
		/// </summary>
		public void AttachCamera(ICarModel target)
		{
			// Registering replaces any other FollowCamera-role camera, and the manager keeps
			// CrashCamera's object inactive until that role is activated.
			CamManager.RegisterCamera(CrashCamera, CameraRole.FollowCamera);

			TargetCarModel = target;
			TriggerCrashCameraSubscriptionToken = MessageHub.Subscribe<TriggerCrashCameraMessage>(TriggerCrashCamera);
			TriggerBoostSubscriptionToken = MessageHub.Subscribe<GearShiftMessageChangedGear>(TriggerBoost);
			TriggerTransitionSubscriptionToken = MessageHub.Subscribe<TriggerCameraTransitionMessage>(TriggerTransition);
			TriggerTrackInteractableHitSubscriptionToken = MessageHub.Subscribe<InteractableHitMessage>(TriggerInteractableHit);
			// Detaching on crash end means the handlers stop reacting until AttachCamera runs
			// again.
			CrashFinishedSubscription = MessageHub.Subscribe<CrashFinishedMsg>((CrashFinishedMsg _) =>
			{
				DetachCamera();
			});

			if (!IsSetuped)
			{	//move to init position on first activation
				transform.position = TargetCarModel.Position;
			}
			else
			{	//reset element before calculation the relative target position
				ResetElement();
				CameraAnimation.ResetAnimation(false);
			}

			string animationAssetId;
			// Without a configured asset, DevSettings.ReturnToCenter picks one of the two default
			// animation ids.
			if(string.IsNullOrEmpty(target.Config.FollowCameraAssetId))
			{
				animationAssetId = DevSettings.ReturnToCenter ? "Default_PlayerCamera" : "Default_StayOnLane_PlayerCamera";
			}
			else
			{
				animationAssetId = target.Config.FollowCameraAssetId;
			}

			CameraAnimation.InitWithAnimationSettings(animationAssetId);
			// Every attach starts at transition 0, not mirrored.
			CameraAnimation.GoToTransition(0, false);

			// Runs only on the first attach, after transition 0 has started, so SaveResetPosition
			// is taken from that starting state.
			if(!IsSetuped)
			{
				Setup();
				CameraAnimation.SaveResetPosition();
			}
		}

		private void TriggerInteractableHit(InteractableHitMessage message)
		{
			// Missed hits do nothing, and only pedestrian hits trigger the "Hit" modifier; all
			// other types are ignored.
			if(message.HitTiming == InteractableHitTiming.Missed)
				return;

			switch (message.InteractableType)
			{
				case InteractableType.Pedestrian:
					CameraAnimation.TriggerModifier("Hit");
					break;
			}
		}

		private void TriggerCrashCamera(TriggerCrashCameraMessage message)
		{
			// This class never turns the speed effect back on.
			SpeedEffect.SetActive(false);
			CameraAnimation.GoToTransition(2, true); // GoToTransition(2) according to crash camera animation settings
		}

		private void TriggerBoost(GearShiftMessageChangedGear message)
		{
			// Perfect and Good both boost; Early, Late and any other timing change nothing.
			switch (message.Timing)
			{
				case GearShiftTiming.Perfect:
					CameraAnimation.TriggerModifier("Boost");
					break;
				case GearShiftTiming.Good:
					CameraAnimation.TriggerModifier("Boost");
					break;
				case GearShiftTiming.Early:
					break;
				case GearShiftTiming.Late:
					break;
			}
		}

		private void TriggerTransition(TriggerCameraTransitionMessage msg)
		{
			CameraAnimation.GoToTransition(msg.TransitionId, msg.PlayMirrored);
		}

		public void DetachCamera()
		{
			// Clearing the target also stops FixedUpdate from moving the camera. CrashCamera stays
			// registered with the manager until OnDestroy.
			FollowTrackedCar = false;
			TargetCarModel = null;
			MessageHub.Unsubscribe<TriggerCrashCameraMessage>(TriggerCrashCameraSubscriptionToken);
			MessageHub.Unsubscribe<GearShiftMessageChangedGear>(TriggerBoostSubscriptionToken);
			MessageHub.Unsubscribe<TriggerCameraTransitionMessage>(TriggerTransitionSubscriptionToken);
			MessageHub.Unsubscribe<InteractableHitMessage>(TriggerTrackInteractableHitSubscriptionToken);
			MessageHub.Unsubscribe<CrashFinishedMsg>(CrashFinishedSubscription);
		}

		public void StartFollowingCar()
		{
			FollowTrackedCar = true;
		}

        private void FixedUpdate()
        {
            // Both conditions must hold. Only the position is copied, never the rotation.
            if (TargetCarModel != null && FollowTrackedCar)
            {
                transform.position = TargetCarModel.CarTransform.position;
            }
        }

		public void OnDestroy()
		{
			// MessageHub is null if injection never ran; in that case no subscriptions exist and
			// detaching is skipped.
			if (MessageHub != null)
			{
				DetachCamera();
			}
			CamManager.UnregisterCamera(CrashCamera);
			Feedback.Log(LOG_TAG, "Follow Camera is destroyed");
		}

		public void OnEnable()
		{
			Feedback.Log(LOG_TAG, "Follow Camera is active");
		}

		public void OnDisable()
		{
			Feedback.Log(LOG_TAG, "Follow Camera is inactive");
		}
	}
}
