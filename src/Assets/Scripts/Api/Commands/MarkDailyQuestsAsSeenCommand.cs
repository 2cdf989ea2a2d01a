/*
 * Tells the server that the daily quests have been seen by firing the MarkDailyQuestsAsSeen event
 * with no attributes, then publishes Success or Failure with no payload. No local state changes
 * here, and the UserAccount argument is not stored.
 */
namespace Crashers.Commands
{
	using Happy.Messages;
	using Happy.Utils;
	using GameSparks.Api.Requests;
	using GameSparks.Api.Responses;
	using GameSparks.Core;


	internal class MarkDailyQuestsAsSeenCommand : GameSparksEventCommand<MarkDailyQuestsAsSeenMsg>
	{
		private const string LOG_TAG = "MarkDailyQuestsAsSeenCommand";
		private const string EVENT_CODE = "MarkDailyQuestsAsSeen";

		IHappyMessengerHub MessengerHub;

		public MarkDailyQuestsAsSeenCommand(IHappyMessengerHub messengerHub, UserAccount userAccount) : base(LOG_TAG, EVENT_CODE)
		{
			MessengerHub = messengerHub;
		}

		/// <summary>
		/// No attributes are set, so the event code alone identifies the action and nothing from
		/// the message is sent.
		/// </summary>
		protected override void PrepareRequest(LogEventRequest request, MarkDailyQuestsAsSeenMsg message)
		{

		}

		protected override void HandleErrorResponse(LogEventResponse response)
		{
			MessengerHub.Publish(new MarkDailyQuestsAsSeenMsg.Failure(this));
		}

		protected override void HandleSuccessResponse(LogEventResponse response)
		{
			MessengerHub.Publish(new MarkDailyQuestsAsSeenMsg.Success(this));
		}

		public static void RegisterWithDispatcher(ICommandDispatcher dispatcher)
		{
			dispatcher.RegisterCommand<MarkDailyQuestsAsSeenMsg>();
		}
	}
}
