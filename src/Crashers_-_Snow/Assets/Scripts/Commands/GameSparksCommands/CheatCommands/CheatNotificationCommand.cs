/*
 * Sends a CheatNotification log event naming a message id and a delay in seconds, and publishes
 * Success or Failure on the messenger hub based on the reply. Nothing in the response is read and
 * no account state is touched.
 */
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using Happy.Messages;
using Happy.Utils;
using UnityEngine;
using Zenject;

namespace Crashers
{
    public class CheatNotificationCommand : GameSparksEventCommand<CheatNotificationMsg>
	{
        private const string LOG_TAG = "CheatNotificationCommand";
        private const string EVENT_CODE = "CheatNotification";
        /// <summary>
        /// The constructor takes only the hub, so this command has no access to the user account.
        /// </summary>
        private IHappyMessengerHub MessageHub;

        public CheatNotificationCommand(IHappyMessengerHub messageHub) : base(LOG_TAG, EVENT_CODE)
        {
            MessageHub = messageHub;
        }

        protected override void PrepareRequest(LogEventRequest request, CheatNotificationMsg message)
        {
            request.SetEventAttribute("MessageId", message.MessageId);
            // The delay is sent as the number of seconds given; this class does not schedule
            // anything itself.
            request.SetEventAttribute("DelayInSeconds", message.DelayInSeconds);
        }

        protected override void HandleErrorResponse(LogEventResponse response)
        {
            // Failure carries only the sender, with no error details from the response.
            MessageHub.Publish<CheatNotificationMsg.Failure>(new CheatNotificationMsg.Failure(this));
        }

        protected override void HandleSuccessResponse(LogEventResponse response)
        {
            MessageHub.Publish<CheatNotificationMsg.Success>(new CheatNotificationMsg.Success(this));
        }

        public static void _ForceAoT()
        {
            CommandDispatcher commandDispatcher = null;
            commandDispatcher.RegisterCommand<CheatNotificationMsg>();
            CommandFactory commandFactory = null;
            commandFactory.Create<CheatNotificationMsg>();
        }

        public static void RegisterWithDispatcher(ICommandDispatcher dispatcher)
        {
            dispatcher.RegisterCommand<CheatNotificationMsg>();
        }
	}
}
