using Happy.Messages;

namespace Crashers
{
	/// <summary>
	/// Dev cheat: gives the player experience.
	/// </summary>
	public class CheatXPMsg : HappyMessageBase
	{
		public int XPAmount;

		public CheatXPMsg(object sender, int xpAmount) : base(sender)
		{
			XPAmount = xpAmount;
		}
	}
}
