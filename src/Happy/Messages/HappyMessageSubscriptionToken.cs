namespace Happy.Messages
{
	/// <summary>
	/// Handed out by Subscribe; give it back to Unsubscribe to end the subscription.
	/// </summary>
	public class HappyMessageSubscriptionToken
	{
	}
}
