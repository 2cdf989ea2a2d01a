// Stand-in for the Everyplay SDK (recording and sharing of game videos): not supported on this device. Nothing is
// recorded, no thumbnail is taken, no sharing dialog opens, and its events never fire.
using UnityEngine;

public static class Everyplay
{
	public delegate void ReadyForRecordingDelegate(bool enabled);
	public delegate void ThumbnailTextureReadyDelegate(Texture2D texture, bool portrait);

	public static event ReadyForRecordingDelegate ReadyForRecording;
	public static event ThumbnailTextureReadyDelegate ThumbnailTextureReady;

	public static bool IsSupported()
	{
		return false;
	}

	public static bool IsRecordingSupported()
	{
		return false;
	}

	public static bool IsRecording()
	{
		return false;
	}

	public static void SetThumbnailTargetTexture(Texture2D texture)
	{
	}

	public static void StartRecording()
	{
	}

	public static void StopRecording()
	{
	}

	public static void TakeThumbnail()
	{
	}

	public static void ShowSharingModal()
	{
	}
}
