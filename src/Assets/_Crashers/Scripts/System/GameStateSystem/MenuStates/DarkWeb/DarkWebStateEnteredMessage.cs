using Happy.Messages;

namespace Crashers
{
	/// <summary>
	/// The dark web state was entered (for the tutorials).
	/// </summary>
	public class DarkWebStateEnteredMessage : HappyMessageBase
	{
		public string LoaderId;

		public DarkWebStateEnteredMessage(object sender, string loaderId) : base(sender)
		{
			LoaderId = loaderId;
		}
	}
}
