using Happy.Messages;

namespace Crashers
{
	/// <summary>
	/// Tells the server how the player answered the rate-me popup (a UserRatedEnum value).
	/// </summary>
	public class UserRatedAppMessage : HappyMessageBase
	{
		public int Response;
		public int FromDaily;

		public UserRatedAppMessage(object sender, int response, int fromDaily) : base(sender)
		{
			Response = response;
			FromDaily = fromDaily;
		}
	}
}
