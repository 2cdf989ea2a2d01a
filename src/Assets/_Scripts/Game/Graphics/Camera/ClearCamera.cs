/*
 * Registers its camera under the ClearCamera role once injection completes, and removes that
 * camera from the manager when it is destroyed.
 */
using UnityEngine;
using Zenject;

namespace Crashers
{
	public class ClearCamera : MonoBehaviour
	{
		public Camera ActiveCamera;
		[Inject]
		private ICameraManager CameraManager;

		[PostInject]
		private void Init()
		{
			CameraManager.RegisterCamera(ActiveCamera, CameraRole.ClearCamera);
		}

		private void OnDestroy()
		{
			CameraManager.UnregisterCamera(ActiveCamera);
		}
	}
}
