/*
 * One serializable dialogue entry: a character icon, localized title and text ids, and a panel
 * type.
 */
using System;

namespace Crashers
{
	[Serializable]
	public class StoryDialogue
	{
		public string CharacterIconId;
		public string LocalizedTitleId;
		public string LocalizedTextId;
		public PanelType PanelType;
	}
}
