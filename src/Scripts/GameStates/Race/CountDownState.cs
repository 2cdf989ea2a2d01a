/*
 * Race countdown state. Load instantiates the player camera and attaches it to the player car's
 * model. Enter switches the track controller to the countdown strategy. Leave starts the camera
 * following the car and moves the active camera over to the follow camera. Because FollowCamera is
 * set only in Load, Load must run before Leave.
 */
using Crashers;
using Crashers.GameStates;
using UnityEngine;
using Zenject;

namespace Crashers.GameStates.Race
{
	public class CountDownState : IGameState<RaceStateId>
	{
		private const string DEFAULT_PLAYER_CAMERA_ASSET_ID = "PlayerCamera";

		private TrackController TrackController;
		private IAssetProvider AssetProvider;
		private TrackModel TrackModel;
		private ICameraManager CameraManager;

		private FollowCamera FollowCamera;

		public CountDownState(TrackController trackController, IAssetProvider assetProvider, ICameraManager camManager, TrackModel trackModel, IAudioController audioController)
		{
			TrackController = trackController;
			AssetProvider = assetProvider;
			TrackModel = trackModel;
			CameraManager = camManager;
		}

		public RaceStateId Id
		{
			get
			{
				return RaceStateId.CountDown;
			}
		}

		public string LoaderId
		{
			get
			{
				return "State://CountDown";
			}
		}

		public string ForcedScreenOrderId
		{
			get;
			private set;
		}

		public Foundation.Task Load()
		{
			// Camera creation is synchronous, so Load returns a completed task.
			CreateAndSetupPlayerCamera();
			return Foundation.Task.EmptyTask;
		}

		private void CreateAndSetupPlayerCamera()
		{
			GameObject followCamGo = AssetProvider.Instantiate(DEFAULT_PLAYER_CAMERA_ASSET_ID, GetType());
			FollowCamera = followCamGo.GetComponent<FollowCamera>();
			// TrackModel.PlayerCar must already be set when Load runs.
			FollowCamera.AttachCamera(TrackModel.PlayerCar.Model);
		}

		public Foundation.Task Enter(RaceStateId oldStateId)
		{
			TrackController.SetActiveStrategy(Id);

			return Foundation.Task.EmptyTask;
		}

		public void Pause()
		{
		}

		public void Resume()
		{
		}

		public Foundation.Task Leave()
		{
			FollowCamera.StartFollowingCar();
			// The role switch happens in the callback after the 0.5f lerp, while Leave returns a
			// completed task immediately, so leaving does not wait for the camera move.
			CameraManager.LerpActiveCameraToCameraPosition(CameraManager.GetCameraOfRole(CameraRole.FollowCamera), 0.5f, () =>
			{
				CameraManager.SetActiveCameraRole(CameraRole.FollowCamera);
			});
			return Foundation.Task.EmptyTask;
		}

		public void Exit()
		{
		}

		public void EnterComplete()
		{
		}
	}
}
