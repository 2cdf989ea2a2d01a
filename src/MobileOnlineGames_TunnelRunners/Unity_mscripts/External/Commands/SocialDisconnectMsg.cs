using Happy.Messages;

namespace Crashers
{
	/// <summary>
	/// Disconnects a social account (its GameSparks system id, e.g. "FB") from the player.
	/// </summary>
	public class SocialDisconnectMsg : HappyMessageBase
	{
		public string socialCode;

		public SocialDisconnectMsg(object sender, string socialCode) : base(sender)
		{
			this.socialCode = socialCode;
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
