/*
 * Turns this object to face the camera named in the latest CameraChangedMsg.
 */
using UnityEngine;
using Zenject;
using Happy.Messages;

namespace Crashers
{
	public class LookAtCamera : MonoBehaviour
	{
		[Inject]
		private IHappyMessengerHub MessengerHub;

		HappyMessageSubscriptionToken CameraChangedToken;
		Camera ActiveSceneCamera;

		[PostInject]
		public void Init()
		{
			CameraChangedToken = MessengerHub.Subscribe<CameraChangedMsg>(UpdateActiveCamera);
		}

		private void UpdateActiveCamera(CameraChangedMsg cameraChangedMessage)
		{
			ActiveSceneCamera = cameraChangedMessage.NewCamera;
		}

		private void OnDestroy()
		{
			// The token is null when Init never ran, so there is nothing to unsubscribe.
			if(CameraChangedToken != null)
			{
				MessengerHub.Unsubscribe<CameraChangedMsg>(CameraChangedToken);
			}
		}

		/// <summary>
		/// Unity calls this for each camera that renders the object, so the turn only happens while
		/// the object is visible.
		/// </summary>
		private void OnWillRenderObject()
		{
			// Until the first message arrives, the object keeps its own rotation.
			if(ActiveSceneCamera != null)
			{
				transform.LookAt(ActiveSceneCamera.transform.position, Vector3.up);
			}
		}
	}
}
