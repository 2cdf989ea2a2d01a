using Happy.Messages;

namespace Crashers
{
	/// <summary>
	/// The shop state was entered (for the tutorials).
	/// </summary>
	public class ShopStateEnteredMessage : HappyMessageBase
	{
		public string LoaderId;

		public ShopStateEnteredMessage(object sender, string loaderId) : base(sender)
		{
			LoaderId = loaderId;
		}
	}
}
