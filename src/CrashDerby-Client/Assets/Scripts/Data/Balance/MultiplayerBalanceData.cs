using System;
using System.Collections.Generic;

namespace Crashers
{
	// Balance data of the arena (multiplayer ladder), keyed by weight class name where it differs per class.
	[Serializable]
	public class MultiplayerBalanceData
	{
		public int MaxTickets;
		public Dictionary<string, int> LadderPlaceThresholds;
		public Dictionary<string, int> LadderLengths;
		public Dictionary<string, string> ArenaNames;
		public Dictionary<string, string> DifficultyDescriptions;
	}
}
