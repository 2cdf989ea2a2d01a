namespace Happy.Messages
{
	/// <summary>
	/// Base of every message: it remembers who sent it.
	/// </summary>
	public abstract class HappyMessageBase : IHappyMessage
	{
		public object Sender { get; private set; }

		protected HappyMessageBase(object sender)
		{
			Sender = sender;
		}
	}
}
