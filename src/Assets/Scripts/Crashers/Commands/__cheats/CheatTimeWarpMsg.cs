using Happy.Messages;

namespace Crashers
{
	/// <summary>
	/// Dev cheat: moves the server's clock for the player (Type says what it applies to).
	/// On success the command answers with CheatSetCarHealthMsg.Success.
	/// </summary>
	public class CheatTimeWarpMsg : HappyMessageBase
	{
		public int Seconds;
		public string Type;

		public CheatTimeWarpMsg(object sender, int seconds, string type) : base(sender)
		{
			Seconds = seconds;
			Type = type;
		}

		public class Failure : HappyMessageBase
		{
			public string Error;

			public Failure(object sender, string error) : base(sender)
			{
				Error = error;
			}
		}
	}
}
