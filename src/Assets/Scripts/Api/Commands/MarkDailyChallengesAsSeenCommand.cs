/*
 * Tells the server that the daily challenges have been seen by firing the
 * MarkDailyChallengesAsSeen event with no attributes, then publishes Success or Failure with no
 * payload. No local state changes here, and the UserAccount argument is not stored.
 */
namespace Crashers.Commands
{
	using Happy.Messages;
	using Happy.Utils;
	using GameSparks.Api.Requests;
	using GameSparks.Api.Responses;

	internal class MarkDailyChallengesAsSeenCommand : GameSparksEventCommand<MarkDailyChallengesAsSeenMsg>
	{
		private const string LOG_TAG = "MarkDailyChallengesAsSeenCommand";
		private const string EVENT_CODE = "MarkDailyChallengesAsSeen";

		IHappyMessengerHub MessengerHub;

		public MarkDailyChallengesAsSeenCommand (IHappyMessengerHub messengerHub, UserAccount userAccount) : base (LOG_TAG, EVENT_CODE)
		{
			MessengerHub = messengerHub;
		}

		/// <summary>
		/// No attributes are set, so the event code alone identifies the action and nothing from
		/// the message is sent.
		/// </summary>
		protected override void PrepareRequest (LogEventRequest request, MarkDailyChallengesAsSeenMsg message)
		{
		}

		protected override void HandleErrorResponse (LogEventResponse response)
		{
			MessengerHub.Publish (new MarkDailyChallengesAsSeenMsg.Failure (this));
		}

		protected override void HandleSuccessResponse (LogEventResponse response)
		{
			MessengerHub.Publish (new MarkDailyChallengesAsSeenMsg.Success (this));
		}

		public static void RegisterWithDispatcher (ICommandDispatcher dispatcher)
		{
			dispatcher.RegisterCommand<MarkDailyChallengesAsSeenMsg> ();
		}
	}
}
