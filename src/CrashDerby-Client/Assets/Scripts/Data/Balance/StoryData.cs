/*
 * Dialogue lists for the moments before a race, after a win and after a loss.
 */
using System;
using System.Collections.Generic;

namespace Crashers
{
	[Serializable]
	public class StoryData {
		public List<StoryDialogue> BeforeRace;
		public List<StoryDialogue> OnWin;
		public List<StoryDialogue> OnLose;
	}
}
