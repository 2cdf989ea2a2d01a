/*
 * Serializable tutorial entry point: the tutorial name, unlock flags by UnlockId and an array of
 * extra named boolean checks.
 */
using System;
using System.Collections.Generic;

namespace Crashers
{
	[Serializable]
	public class TutorialEntryPointData {

		public string TutorialName;

		public System.Collections.Generic.Dictionary<UnlockId, bool> Unlocks;
		public System.Collections.Generic.Dictionary<string, bool>[] AdditionalChecks;
	}
}
