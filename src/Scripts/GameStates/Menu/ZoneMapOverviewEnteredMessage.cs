using Happy.Messages;

namespace Crashers
{
	/// <summary>
	/// The zone map was entered.
	/// </summary>
	public class ZoneMapOverviewEnteredMessage : HappyMessageBase
	{
		public string LoaderId;

		public ZoneMapOverviewEnteredMessage(object sender, string loaderId) : base(sender)
		{
			LoaderId = loaderId;
		}
	}
}
