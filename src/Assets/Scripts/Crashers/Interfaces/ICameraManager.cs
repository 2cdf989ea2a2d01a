/*
 * Keeps cameras registered with a role and selects the active one by role. It can move the active
 * camera toward another camera's position over a time or along an animation curve, then call a
 * finish action.
 */
using System;

using UnityEngine;

namespace Crashers
{	
	public interface ICameraManager
	{
		Camera ActiveCamera { get; }

		void RegisterCamera(Camera cam, CameraRole cameraRole);

		void UnregisterCamera(Camera cam);

		bool CameraRoleUsed(CameraRole cameraRole);

		Camera GetCameraOfRole(CameraRole camRole);

		void SetActiveCameraRole(CameraRole cameraRole);

		void LerpActiveCameraToCameraPosition(Camera cam, float time, Action finishAction);

		void LerpActiveCameraToCameraPosition(Camera cam, AnimationCurve animCurve, Action finishAction);

		void ActivateClearCamera();

		void DeactivateClearCamera();
	}
}
