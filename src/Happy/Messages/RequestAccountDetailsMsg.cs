namespace Happy.Messages
{
	/// <summary>
	/// Asks the server for the player's account; RequestAccountDetailsCommand answers with Success once the
	/// UserAccount is updated, or Failure.
	/// </summary>
	public class RequestAccountDetailsMsg : HappyMessageBase
	{
		public RequestAccountDetailsMsg(object sender) : base(sender)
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
