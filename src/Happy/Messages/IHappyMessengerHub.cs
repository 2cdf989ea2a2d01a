/*
 * Contract of a message hub keyed by message type. Subscribe returns a token, and either
 * Unsubscribe overload takes it back.
 */
using System;

namespace Happy.Messages
{
	public interface IHappyMessengerHub
	{
		HappyMessageSubscriptionToken Subscribe<T>(Action<T> handler) where T : class, IHappyMessage;
		/// <summary>
		/// HappyMessengerHub ignores T and removes by token alone.
		/// </summary>
		void Unsubscribe<T>(HappyMessageSubscriptionToken token) where T : class, IHappyMessage;
		void Unsubscribe(HappyMessageSubscriptionToken token);
		void Publish<T>(T message) where T : class, IHappyMessage;
		void PublishAsync<T>(T message) where T : class, IHappyMessage;
	}
}
