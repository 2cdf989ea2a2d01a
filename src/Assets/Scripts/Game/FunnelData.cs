/*
 * Holds a funnel id and the ordered list of its step strings.
 */
using System.Collections.Generic;

namespace Crashers
{
	public class FunnelData
	{
		public string FunnelId;
		public List<string> FunnelSteps = new List<string>();
	}
}
