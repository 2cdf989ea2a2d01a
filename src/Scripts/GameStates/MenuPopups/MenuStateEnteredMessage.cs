using Happy.Messages;

namespace Crashers
{
	/// <summary>
	/// The menu state was entered (for the tutorials).
	/// </summary>
	public class MenuStateEnteredMessage : HappyMessageBase
	{
		public string LoaderId;

		public MenuStateEnteredMessage(object sender, string loaderId) : base(sender)
		{
			LoaderId = loaderId;
		}
	}
}
