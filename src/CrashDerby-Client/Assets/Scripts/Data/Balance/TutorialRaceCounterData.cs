/*
 * Pairs an UnlockId with whether it should be unlocked.
 */
using System;

namespace Crashers
{
	[Serializable]
	public class TutorialRaceCounterData
	{
		public UnlockId UnlockValue;
		public bool IsToUnlock;
	}
}
