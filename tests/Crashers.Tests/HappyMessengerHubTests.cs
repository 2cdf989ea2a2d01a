/*
 * Tests the message hub's dispatch order and reentrancy, using a fresh hub and call log for each
 * test. Handlers run in subscription order, and a nested type's handler is not called for the
 * outer message. Handlers may unsubscribe themselves or others mid-dispatch. A publish from inside
 * a handler is delivered before the outer Publish returns.
 */
using System.Collections.Generic;
using Happy.Messages;
using Xunit;

namespace Crashers.Tests
{
	public class HappyMessengerHubTests
	{
		private readonly IHappyMessengerHub Hub = new HappyMessengerHub();
		private readonly List<string> Calls = new List<string>();

		[Fact]
		public void HandlersGetTheirMessageTypeInSubscriptionOrderUntilUnsubscribed()
		{
			var first = Hub.Subscribe<CheatCompleteDailyQuestMsg>(msg => Calls.Add("first " + msg.DailyQuestIndex));
			Hub.Subscribe<CheatCompleteDailyQuestMsg>(msg => Calls.Add("second " + msg.DailyQuestIndex));
			Hub.Subscribe<CheatCompleteDailyQuestMsg.Success>(msg => Calls.Add("success"));

			Hub.Publish(new CheatCompleteDailyQuestMsg(this, 2));
			// Only this token's handler is removed; the second handler still logs index 3.
			Hub.Unsubscribe<CheatCompleteDailyQuestMsg>(first);
			Hub.Publish(new CheatCompleteDailyQuestMsg(this, 3));

			Assert.Equal(new[] { "first 2", "second 2", "second 3" }, Calls);
		}

		[Fact]
		public void AHandlerMayUnsubscribeItselfAndOthersWhileBeingCalled()
		{
			// as GameSparksUtil.Co_PublishMessageAndAwaitResponse: the first answer ends both subscriptions
			HappyMessageSubscriptionToken success = null, failure = null, other = null;
			success = Hub.Subscribe<CheatCompleteDailyQuestMsg.Success>(msg => {
				// Unsubscribing during dispatch also stops "other", which was subscribed to this
				// same message, as the one-entry log shows.
				Hub.Unsubscribe<CheatCompleteDailyQuestMsg.Success>(success);
				Hub.Unsubscribe<CheatCompleteDailyQuestMsg.Failure>(failure);
				// The untyped overload removes a token without naming its message type.
				Hub.Unsubscribe(other);
				Calls.Add("success");
			});
			failure = Hub.Subscribe<CheatCompleteDailyQuestMsg.Failure>(msg => Calls.Add("failure"));
			other = Hub.Subscribe<CheatCompleteDailyQuestMsg.Success>(msg => Calls.Add("other"));

			Hub.Publish(new CheatCompleteDailyQuestMsg.Success(this));
			Hub.Publish(new CheatCompleteDailyQuestMsg.Success(this));
			Hub.Publish(new CheatCompleteDailyQuestMsg.Failure(this));

			Assert.Equal(new[] { "success" }, Calls);
		}

		[Fact]
		public void AHandlerMayPublishWhileBeingCalled()
		{
			// as a command: it answers its request before Publish returns; a handler subscribed meanwhile waits for the next message
			Hub.Subscribe<CheatCompleteDailyQuestMsg>(msg => {
				// Subscribed while index 1 is being dispatched, it is not called for that message:
				// the expected log has no late entry.
				Hub.Subscribe<CheatCompleteDailyQuestMsg>(late => Calls.Add("late " + late.DailyQuestIndex));
				// Delivered synchronously, so "success" is logged before this handler's own entry.
				Hub.Publish(new CheatCompleteDailyQuestMsg.Success(this));
				Calls.Add("request " + msg.DailyQuestIndex);
			});
			Hub.Subscribe<CheatCompleteDailyQuestMsg.Success>(msg => Calls.Add("success"));

			Hub.Publish(new CheatCompleteDailyQuestMsg(this, 1));
			Assert.Equal(new[] { "success", "request 1" }, Calls);
		}
	}
}
