using Happy.Messages;

namespace Crashers
{
	/// <summary>
	/// Opens the virtual goods (crates) the player has bought but not used yet.
	/// </summary>
	public class UseVirtualGoodsMsg : HappyMessageBase
	{
		public UseVirtualGoodsMsg(object sender) : base(sender)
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
