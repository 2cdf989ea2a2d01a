using System;
using System.Collections.Generic;

namespace Happy.Messages
{
	/// <summary>
	/// Delivers each published message to the handlers subscribed to its type, in the order they subscribed,
	/// before Publish returns. A handler may subscribe, unsubscribe or publish while it is called: a handler
	/// unsubscribed meanwhile is not called any more, one subscribed meanwhile gets the next message. A handler that
	/// throws does not keep the message from the others, nor reaches the publisher (as TinyMessenger's hub).
	/// </summary>
	public class HappyMessengerHub : IHappyMessengerHub
	{
		private class Subscription
		{
			public Type MessageType;
			public Action<object> Deliver;
			public HappyMessageSubscriptionToken Token;
			public bool Removed;
		}

		private readonly List<Subscription> Subscriptions = new List<Subscription>();

		public HappyMessageSubscriptionToken Subscribe<T>(Action<T> handler) where T : class, IHappyMessage
		{
			if (handler == null)
				throw new ArgumentNullException("handler");

			var subscription = new Subscription { MessageType = typeof(T), Deliver = message => handler((T)message), Token = new HappyMessageSubscriptionToken() };
			Subscriptions.Add(subscription);
			return subscription.Token;
		}

		// The only public method named Unsubscribe: RootGameStateMachine finds it by name to make it generic.
		public void Unsubscribe<T>(HappyMessageSubscriptionToken token) where T : class, IHappyMessage
		{
			Remove(token);
		}

		void IHappyMessengerHub.Unsubscribe(HappyMessageSubscriptionToken token)
		{
			Remove(token);
		}

		private void Remove(HappyMessageSubscriptionToken token)
		{
			int index = Subscriptions.FindIndex(s => s.Token == token);
			if (index < 0)
				return;

			Subscriptions[index].Removed = true;
			Subscriptions.RemoveAt(index);
		}

		public void Publish<T>(T message) where T : class, IHappyMessage
		{
			foreach (var subscription in Subscriptions.ToArray())
			{
				if (!subscription.Removed && subscription.MessageType.IsInstanceOfType(message))
				{
					try
					{
						subscription.Deliver(message);
					}
					catch (Exception)
					{
					}
				}
			}
		}

		// The game runs on one thread, so the message is delivered at once, as by Publish.
		public void PublishAsync<T>(T message) where T : class, IHappyMessage
		{
			Publish(message);
		}
	}
}
