using Happy.Messages;

namespace Crashers
{
	/// <summary>
	/// The daily bonus screen was shown (for the tutorials).
	/// </summary>
	public class DailyBonusStateEnteredMessage : HappyMessageBase
	{
		public string LoaderId;

		public DailyBonusStateEnteredMessage(object sender, string loaderId) : base(sender)
		{
			LoaderId = loaderId;
		}
	}
}
