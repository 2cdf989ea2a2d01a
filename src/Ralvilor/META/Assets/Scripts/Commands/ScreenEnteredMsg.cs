/*
 * A request message that carries the entered screen's id; its Success and Failure reply classes
 * hold nothing but the sender, so a listener can tell only whether the server took it.
 */
using Happy.Messages;

namespace Crashers
{
	/// <summary>
	/// Tells the server which screen the player entered.
	/// </summary>
	public class ScreenEnteredMsg : HappyMessageBase
	{
		public string EnteredScreenId;

		public ScreenEnteredMsg(object sender, string enteredScreenId) : base(sender)
		{
			EnteredScreenId = enteredScreenId;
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
