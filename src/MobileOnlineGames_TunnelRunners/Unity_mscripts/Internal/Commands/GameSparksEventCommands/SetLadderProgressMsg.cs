using Happy.Messages;

namespace Crashers
{
	/// <summary>
	/// Dev cheat: sets the progress on the multiplayer ladder of a weight class.
	/// </summary>
	public class SetLadderProgressMsg : HappyMessageBase
	{
		public string LadderId;
		public int SetValue;

		public SetLadderProgressMsg(object sender, string ladderId, int setValue) : base(sender)
		{
			LadderId = ladderId;
			SetValue = setValue;
		}

		public class Success : HappyMessageBase
		{
			public int LadderProgress;

			public Success(object sender, int ladderProgress) : base(sender)
			{
				LadderProgress = ladderProgress;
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
