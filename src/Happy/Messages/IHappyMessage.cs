namespace Happy.Messages
{
	/// <summary>
	/// A message that can travel on the messenger hub (HappyMessageBase is the one implementation).
	/// </summary>
	public interface IHappyMessage
	{
	}
}
