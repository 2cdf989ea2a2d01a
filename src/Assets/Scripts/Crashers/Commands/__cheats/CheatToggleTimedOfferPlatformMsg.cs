using Happy.Messages;

namespace Crashers
{
	/// <summary>
	/// Dev cheat: switches the timed offers between the platforms.
	/// </summary>
	public class CheatToggleTimedOfferPlatformMsg : HappyMessageBase
	{
		public CheatToggleTimedOfferPlatformMsg(object sender) : base(sender)
		{
		}

		public class Success : HappyMessageBase
		{
			public Success(object sender) : base(sender)
			{
			}
		}

		public class Failure : HappyMessageBase
		{
			public Failure(object sender) : base(sender)
			{
			}
		}
	}
}
