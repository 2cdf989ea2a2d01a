/*
 * Keeps an AudioListener on this object at the camera most recently announced by CameraChangedMsg.
 * After Zenject injection, Init subscribes to camera-change and listener-destroy messages and adds
 * the AudioListener. FixedUpdate then copies the followed camera's position and rotation on each
 * physics step. A DestroyAudioListenerMsg, published by AudioController.RemoveAudioController,
 * removes the listener and this component, and OnDestroy unsubscribes both tokens.
 */
using UnityEngine;
using Happy.Messages;
using Happy.Feedback_;
using FeedbackLog = Happy.Feedback_.Feedback;

namespace Crashers
{
    public class AudioListenerController : MonoBehaviour
    {

        const string LOG_TAG = "AudioListenerController";

        //
        // Injections
        //
        public Camera FollowedCamera;
        [Zenject.Inject]
        private IHappyMessengerHub MessengerHub;
        private HappyMessageSubscriptionToken CameraChangedToken;
        private HappyMessageSubscriptionToken DestroyAudioListenerToken;

        //--
        // Lifetime
        //--

        [Zenject.PostInject]
        public void Init()
        {
            ConnectTokens();
            //Adding Audio Listener Component
            gameObject.AddComponent<AudioListener>();
        }       

        private void ConnectTokens()
        {
            CameraChangedToken = MessengerHub.Subscribe<CameraChangedMsg>(UpdateListenerPosition);
            DestroyAudioListenerToken = MessengerHub.Subscribe<DestroyAudioListenerMsg>(DestroyListener);
        }

        private void DestroyListener(DestroyAudioListenerMsg obj)
        {
            // The AudioListener is destroyed explicitly because destroying this component alone
            // would leave it on the object.
            Destroy(GetComponent<AudioListener>());
            Destroy(this);
        }

        private void DisconnectTokens()
        {
            MessengerHub.Unsubscribe<CameraChangedMsg>(CameraChangedToken);
            MessengerHub.Unsubscribe<DestroyAudioListenerMsg>(DestroyAudioListenerToken);
        }

        /// <summary>
        /// Snaps the position at once instead of waiting for the next FixedUpdate; rotation is
        /// picked up there.
        /// </summary>
        private void UpdateListenerPosition(CameraChangedMsg message)
        {
            FollowedCamera = message.NewCamera;
            this.transform.position = message.NewCamera.transform.position;
            FeedbackLog.Log(LOG_TAG, " Updated followed camera to " + FollowedCamera.gameObject.name + ".");
        }

        private void FixedUpdate()
        {
            //The audio listener needs to follow the main camera.
            if (FollowedCamera != null)
            {
                transform.position = FollowedCamera.transform.position;
                transform.rotation = FollowedCamera.transform.rotation;
            }
        }

        private void OnDestroy()
        {
            DisconnectTokens();
        }
    }
}
