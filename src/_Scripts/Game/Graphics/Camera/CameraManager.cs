/*
 * Keeps one camera per CameraRole. It switches the active role by enabling only that camera's
 * object, and it publishes a CameraChangedMsg on each switch. The ClearCamera role is handled
 * apart: registering it and switching roles leave it alone, and only ActivateClearCamera and
 * DeactivateClearCamera toggle it. A role must be registered before SetActiveCameraRole accepts
 * it. The lerp methods attach a CameraLerper to the active camera, so a role must already be
 * active.
 */
using Happy.Feedback_;
using Happy.Messages;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenject;

namespace Crashers
{
	public class CameraManager : ICameraManager
	{
		const string LOG_TAG = "CameraManager";

		/// <summary>
		/// Holds at most one camera per role. One camera may sit under several roles, and
		/// UnregisterCamera drops all of them together.
		/// </summary>
		private Dictionary<CameraRole, Camera> Cameras;
		/// <summary>
		/// Starts at the enum's default value. Until SetActiveCameraRole sets it, ActiveCamera
		/// works only if a camera is registered under that default role.
		/// </summary>
		private CameraRole CurrentlyActiveCameraRole;
		private IHappyMessengerHub HappyMessengerHub;

		public CameraManager(IHappyMessengerHub hub)
		{
			Cameras = new Dictionary<CameraRole, Camera>();
			HappyMessengerHub = hub;
		}

		public Camera ActiveCamera
		{
			get
			{
				// Throws KeyNotFoundException if the active role's camera has been unregistered
				// since the switch.
				return Cameras[CurrentlyActiveCameraRole];
			}
		}

		public void RegisterCamera(Camera cam, CameraRole role)
		{
			if(role == CameraRole.None)
			{
				throw new ArgumentException("Cannot register camera as role None");
			}
			if(CameraRoleUsed(role))
			{
				Feedback.Warning(LOG_TAG, "There is already a camera of role " + role + " registered. Unregistering old camera.");
				// Unregistering removes the old camera from every role it holds, not only this
				// one. Its object is left in whatever state it had.
				UnregisterCamera(GetCameraOfRole(role));
			}
			Cameras[role] = cam;
			if(role != CameraRole.ClearCamera)
			{
				// New non-clear cameras start inactive; only SetActiveCameraRole turns them on.
				cam.gameObject.SetActive(false);
			}
			Feedback.Log(LOG_TAG, cam.gameObject.name + " was registered as " + role, cam);
		}

		public void UnregisterCamera(Camera cam)
		{
			// The keys are collected first because removing entries while enumerating the
			// dictionary would throw. A camera that is not registered leaves the dictionary
			// unchanged.
			List<CameraRole> cameraRolesToUnregister = Cameras.Where(pair => pair.Value == cam).ToList().ConvertAll(pair => pair.Key);
			foreach (var role in cameraRolesToUnregister)
			{
				Cameras.Remove(role);
			}
		}

		public bool CameraRoleUsed(CameraRole cameraRole)
		{
			return Cameras.ContainsKey(cameraRole);
		}

		public Camera GetCameraOfRole(CameraRole camRole)
		{
			if(!CameraRoleUsed(camRole))
			{
				throw new NotSupportedException("No Camera of type " + camRole + " found!");
			}
			return Cameras[camRole];
		}

		public void SetActiveCameraRole(CameraRole camRole)
		{
			if(!CameraRoleUsed(camRole))
			{
				throw new NotSupportedException("Cannot use camera of role " + camRole + " since there is no camera registered with this role!");
			}
			if(camRole == CameraRole.ClearCamera)
			{
				// The clear camera stays outside the active-role switch, so ActiveCamera never
				// returns it.
				throw new InvalidOperationException("Please use Set Clear Camera and not a Camera role for the clear Camera. ");
			}
			CurrentlyActiveCameraRole = camRole;
			foreach (var pair in Cameras)
			{
				// Keep ClearCamera constantly active
				if(pair.Key == CameraRole.ClearCamera)
				{
					continue;
				}

				// Toggle camera usage
				if (pair.Key == camRole)
				{
					// Unity's == reports a destroyed GameObject as null. Such an entry is logged
					// and skipped but stays registered.
					if (pair.Value.gameObject == null)
					{
						Feedback.Error(LOG_TAG, "Camera gameobject to activate is null: " + camRole);
						continue;
					}
					pair.Value.gameObject.SetActive(true);
					pair.Value.enabled = true;
				}
				else
				{
					if (pair.Value.gameObject == null)
					{
						Feedback.Error(LOG_TAG, "Camera gameobject to deactivate is null: " + camRole);
						continue;
					}
					pair.Value.gameObject.SetActive(false);
					pair.Value.enabled = false;
				}
			}
			Feedback.Log(LOG_TAG, "Active camera role changed to " + camRole, Cameras[camRole]);

			// Published after all toggling, so subscribers receive a camera that is already
			// enabled.
			SendCameraChangedMsg ();
		}

		private void SendCameraChangedMsg()
		{
			CameraChangedMsg msg = new CameraChangedMsg (this, ActiveCamera);
			HappyMessengerHub.Publish (msg);
		}

		public void LerpActiveCameraToCameraPosition(Camera cam, AnimationCurve animCurve, System.Action finishAction)
		{
			// The lerper stays on the camera that is active now; a later role switch does not move
			// it.
			CameraLerper lerp = ActiveCamera.gameObject.AddComponent<CameraLerper>();
			lerp.FinishAction += finishAction;
			lerp.Setup(animCurve, cam);
		}

		public void LerpActiveCameraToCameraPosition(Camera cam, float time, System.Action finishAction)
		{
			CameraLerper lerp = ActiveCamera.gameObject.AddComponent<CameraLerper>();
			lerp.FinishAction += finishAction;
			// Both keys have zero tangents, so the blend eases in and out and is halfway at
			// time/2. For example, time 2 gives t = 0.5 at one second.
			AnimationCurve curve = new AnimationCurve(new Keyframe[] { new Keyframe(0, 0), new Keyframe(time, 1) });
			lerp.Setup(curve, cam);
		}

		public void ActivateClearCamera()
		{
			// Throws KeyNotFoundException when no ClearCamera is registered; the same holds in
			// DeactivateClearCamera.
			Cameras[CameraRole.ClearCamera].gameObject.SetActive(true);
			Cameras[CameraRole.ClearCamera].enabled = true;
		}

		public void DeactivateClearCamera()
		{
			Cameras[CameraRole.ClearCamera].gameObject.SetActive(false);
			Cameras[CameraRole.ClearCamera].enabled = false;
		}

	}
}
