using Happy.Messages;

namespace Crashers
{
	/// <summary>
	/// The car dealer state was entered (for the tutorials).
	/// </summary>
	public class CarDealerStateEnteredMessage : HappyMessageBase
	{
		public string LoaderId;

		public CarDealerStateEnteredMessage(object sender, string loaderId) : base(sender)
		{
			LoaderId = loaderId;
		}
	}
}
