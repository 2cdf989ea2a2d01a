/*
 * Recording and sharing: checks support and availability, starts and stops recording, plays back,
 * opens sharing, and gives a thumbnail sprite; it also exposes a settable ThumbnailReceived
 * callback.
 */
using System;

using UnityEngine;

namespace Crashers 
{
	public interface IEveryplayHandler
	{
		bool RecordingIsAvailable { get; }

		Action<Sprite> ThumbnailReceived { get; set; }

		bool IsSupported { get; }

		Rect ThumbnailSize { get; set;  }

		Vector2 ThumbnailPivot { get; set; }

		bool AllowEveryplayService { get; set; }

		void Initialize();

		void StartRecording();

		void StopRecording();

		Sprite GetThumbnail();

		void TakeSnapshot();

		void StartPlayBack();

		void StartSharingModal();
	}
}
