// Stand-in for the ClockStone Audio Toolkit (renamed Happy.AudioToolkit by the studio): the audio data as the
// controller's view lists it, a category (e.g. "Music") of named audio items. No clips.
using System;

namespace Happy.AudioToolkit
{
	[Serializable]
	public class AudioCategory
	{
		public string Name;
		public AudioItem[] AudioItems = new AudioItem[0];
	}

	[Serializable]
	public class AudioItem
	{
		public string Name;
	}
}
