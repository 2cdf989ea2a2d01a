using Happy.Messages;

namespace Crashers
{
	/// <summary>
	/// The zone map's zone selection was entered.
	/// </summary>
	public class ZoneMapZoneSelectEnteredMessage : HappyMessageBase
	{
		public string LoaderId;

		public ZoneMapZoneSelectEnteredMessage(object sender, string loaderId) : base(sender)
		{
			LoaderId = loaderId;
		}
	}
}
