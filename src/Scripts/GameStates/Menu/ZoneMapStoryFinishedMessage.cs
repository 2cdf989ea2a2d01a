using Happy.Messages;
using Crashers.GameStates.Menu;

namespace Crashers
{
	/// <summary>
	/// The zone map story is over; the zone map goes back to the state it came from.
	/// </summary>
	public class ZoneMapStoryFinishedMessage : HappyMessageBase
	{
		public ZonemapStateId PreviousStateId;

		public ZoneMapStoryFinishedMessage(object sender, ZonemapStateId previousStateId) : base(sender)
		{
			PreviousStateId = previousStateId;
		}
	}
}
