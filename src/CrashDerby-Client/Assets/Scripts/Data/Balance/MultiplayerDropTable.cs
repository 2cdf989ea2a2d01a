using System;
using System.Collections.Generic;

namespace Crashers
{
	// What an arena race of a weight class drops (its entries named as DropTableEntryType).
	[Serializable]
	public class MultiplayerDropTable
	{
		public List<DropTableData> Entries;
	}
}
