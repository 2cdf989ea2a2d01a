/*
 * Wraps the static Everyplay API to record gameplay, open the share dialog and turn a captured
 * thumbnail into a Unity sprite. Initialize must run first: it creates the texture Everyplay draws
 * thumbnails into and hooks the readiness and thumbnail events. Readiness arrives through
 * UpdateAvailability and gates StartRecording. TakeSnapshot requests a thumbnail, OnThumbnailReady
 * sets ThumbnailReady, and GetThumbnail then returns a sprite built lazily over the target
 * texture. After a recording starts, Reset drops that sprite and the ready flag.
 */
using UnityEngine;
using Happy.Feedback_;
using System;

namespace Crashers
{
    public class EveryplayHandler : IEveryplayHandler
    {   
        private const string LOG_TAG = "EveryplayHandler";

        /// <summary>
        /// Target texture registered with Everyplay; the sprite is built from this texture, not
        /// from the one passed to OnThumbnailReady.
        /// </summary>
        private Texture2D Thumbnail;
        private Sprite currentThumbnailSprite;

        /// <summary>
        /// Only width and height are used, truncated to int when the texture is made.
        /// </summary>
        private Rect _thumbnailSize = new Rect(0.0f, 0.0f, 256, 256);
        public Rect ThumbnailSize
        {
            get
            {
                return _thumbnailSize;
            }
            // Replaces the texture and registers the new one with Everyplay. A sprite already
            // built from the earlier texture is kept until Reset clears it.
            set
            {
                Feedback.Warning(LOG_TAG, "Setting thumbnail size to : " + value.ToString());
                _thumbnailSize = value;
                SetupThumbnail();
            }
        }

        private Vector2 _thumbnailPivot = new Vector2(0.5f, 0.5f);
        public Vector2 ThumbnailPivot
        {
            get
            {
                return _thumbnailPivot;
            }
            // Only sprites created after this set use the new pivot. Sprite.Create reads it as
            // normalized, so (0.5, 0.5) is the center.
            set
            {
                Feedback.Warning(LOG_TAG, "Setting thumbnail pivot to : " + value.ToString());
                _thumbnailPivot = value;
            }
        }

        public bool AllowEveryplayService { get; set; }

        private bool thumbnailReady = false;

		public Sprite CurrentThumbnailSprite
        {
            get
            {
                // Unity's bool check treats both null and a destroyed sprite as missing, and
                // either case rebuilds a sprite over the whole texture, e.g. 0,0 to 256,256 at the
                // default size.
                if (!currentThumbnailSprite)
                {
                    Rect rect = new Rect(0.0f, 0.0f, Thumbnail.width, Thumbnail.height);
                    currentThumbnailSprite = Sprite.Create(Thumbnail, rect, _thumbnailPivot);
                }
                return currentThumbnailSprite;
            }
            set
            {
                currentThumbnailSprite = value;
            }
        }

        public bool ThumbnailReady
        {
            get { return thumbnailReady; }
            set { thumbnailReady = value; }
        }

        public Action<Sprite> ThumbnailReceived { get; set; }

        private bool _recordingIsAvaible = false;
        public bool RecordingIsAvailable 
        { 
            get 
            { 
                return _recordingIsAvaible; 
            } 
        }

        private bool IsRecording
        {
            get
            {
				return Everyplay.IsRecording();
            }
        }

        public bool IsSupported
        {
            get
            {
				return Everyplay.IsRecordingSupported();
            }
        }

        /// <summary>
        /// Disconnecting before connecting keeps a repeated Initialize from adding the same
        /// handlers twice.
        /// </summary>
        public void Initialize()
        {
			Feedback.Log(LOG_TAG, "Init Everyplay Handler");
            SetupThumbnail();
			DisconnectEvents();
			ConnectEvents();
        }

        /// <summary>
        /// Dropping the sprite reference before UnloadUnusedAssets leaves it unreferenced here; the
        /// next read builds a fresh sprite.
        /// </summary>
        public void Reset()
        {
			CurrentThumbnailSprite = null;
			ThumbnailReady = false;
			Resources.UnloadUnusedAssets();                    
        }

        private void SetupThumbnail()
        {
           Thumbnail = new Texture2D((int)ThumbnailSize.width, (int)ThumbnailSize.height);

           Everyplay.SetThumbnailTargetTexture(Thumbnail);
        }

        /// <summary>
        /// Checks run in this order, and the first one that fails logs a warning and returns:
        /// already recording, unsupported, not reported available, service switched off.
        /// </summary>
        public void StartRecording()
        {
            if (IsRecording)
            {
                Feedback.Warning(LOG_TAG, "Can't start recording. Recording is already in progress.");
                return;
            }

            if (!IsSupported)
            {
                Feedback.Warning(LOG_TAG, "Everyplay is not supported! Cant't start recording.");
                return;
            }

            if (!RecordingIsAvailable)
            {
                Feedback.Warning(LOG_TAG, "Recording is currently not available! Cant't start recording.");
                return;
            }

            if (!AllowEveryplayService)
            {
                Feedback.Warning(LOG_TAG, "Everyplay Service is disabled.");
                return;
            }

            Feedback.Log(LOG_TAG, "Starting Everyplay Recording.");
			Everyplay.StartRecording();
			
			// Clears the previous thumbnail, so GetThumbnail returns null until a new one is
			// reported.
			Reset();

        }

        public void StopRecording()
        {
            if (!IsRecording)
            {
                Feedback.Warning(LOG_TAG, "Can't stop recording. Not currently recording.");
                return;
            }

            Feedback.Log(LOG_TAG, "Stopping Everyplay Recording.");
            Everyplay.StopRecording();
        }

        public void StartSharingModal()
        {
			Feedback.Log(LOG_TAG, "Sharing Everyplay Video");
            Everyplay.ShowSharingModal();
        }

        public Sprite GetThumbnail()
        {
            if (!ThumbnailReady)
                return null;

            return CurrentThumbnailSprite;
        }

        public void TakeSnapshot()
        {
            if (!IsSupported)
            {
                Feedback.Log(LOG_TAG, "Cannot take thumbnail screenshot since Everyplay is not supported.");
                return;
            }

            Feedback.Log(LOG_TAG, "Taking Thumbnail Screenshot.");
            Everyplay.TakeThumbnail();
        }

        public void StartPlayBack()
        {
        }

        /// <summary>
        /// If Everyplay already reports support, availability is set at once; otherwise, within
        /// this class, only ReadyForRecording sets it.
        /// </summary>
        public void ConnectEvents()
        {
            if (Everyplay.IsSupported() && Everyplay.IsRecordingSupported())
            {
                Feedback.Warning(LOG_TAG, " Recording is already ready - skip event attachment");
                UpdateAvailability(true);
            }
            else
            {
				Everyplay.ReadyForRecording += UpdateAvailability;
            }

			Everyplay.ThumbnailTextureReady += OnThumbnailReady;
        }

        public void DisconnectEvents()
        {
			Everyplay.ReadyForRecording -= UpdateAvailability;
			Everyplay.ThumbnailTextureReady -= OnThumbnailReady;
        }

        public void UpdateAvailability(bool availability)
        {
			Feedback.Log(LOG_TAG, "Everyplay-feature availability is now: " + availability);
            _recordingIsAvaible = availability;
        }

        /// <summary>
        /// Only sets the ready flag. The texture argument is just logged, because the sprite comes
        /// from the target texture registered in SetupThumbnail.
        /// </summary>
        public void OnThumbnailReady(Texture2D texture, bool portrait)
        {
			Feedback.Log(LOG_TAG, "Receiving Thumbnail");
			Feedback.Log(LOG_TAG, "Received texture: " + texture.ToString());
            Feedback.Log(LOG_TAG, "Texture Width/Height: " + texture.width.ToString() + "/" + texture.height.ToString());
			ThumbnailReady = true;
    		Feedback.Log(LOG_TAG, "Need to remove hack to get around ThumbnailReady event broken on android.");
        }
    }
}
