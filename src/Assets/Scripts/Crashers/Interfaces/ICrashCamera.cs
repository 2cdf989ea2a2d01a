/*
 * Wraps one camera with a role and an active flag; SetCameraManually replaces both the camera and
 * the role.
 */
using System;

using Crashers.Messages;

using UnityEngine;

using Object = UnityEngine.Object;

namespace Crashers
{
	public interface ICrashCamera
	{
		Camera HandledCamera { get; } 

		CameraRole Role { get; } 
		
		bool IsActive { get; } 

		void Activate();

		void Deactivate();

		void SetCameraManually(Camera cam, CameraRole role);
	}
}
