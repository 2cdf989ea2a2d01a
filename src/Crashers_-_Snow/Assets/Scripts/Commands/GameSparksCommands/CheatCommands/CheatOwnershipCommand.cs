/*
 * Sends a CheatOwnership log event with a weight class and a new value, and relays the result as
 * Success or Failure through the messenger hub. The response contents are ignored, so local
 * account data is not updated here.
 */
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using Happy.Messages;

namespace Crashers
{
    public class CheatOwnershipCommand : GameSparksEventCommand<CheatOwnershipMsg>
    {
        private const string LOG_TAG = "CheatOwnershipCommand";
        private const string EVENT_CODE = "CheatOwnership";
        private IHappyMessengerHub MessageHub;

        public CheatOwnershipCommand(IHappyMessengerHub messageHub, UserAccount userAccount) : base(LOG_TAG, EVENT_CODE)
        {
            MessageHub = messageHub;
        }

        protected override void PrepareRequest(LogEventRequest request, CheatOwnershipMsg message)
        {
            request.SetEventAttribute("WeightClass", message.WeightClass);
            // WeightClass and NewValue are forwarded unchanged; no validation happens in this
            // class.
            request.SetEventAttribute("NewValue", message.NewValue);
        }

        protected override void HandleErrorResponse(LogEventResponse response)
        {
            // Failure carries only the sender; any error details in the response are not read.
            MessageHub.Publish<CheatOwnershipMsg.Failure>(new CheatOwnershipMsg.Failure(this));
        }

        protected override void HandleSuccessResponse(LogEventResponse response)
        {
            MessageHub.Publish<CheatOwnershipMsg.Success>(new CheatOwnershipMsg.Success(this));
        }

        public static void _ForceAoT()
        {
            CommandDispatcher commandDispatcher = null;
            commandDispatcher.RegisterCommand<CheatOwnershipMsg>();
            CommandFactory commandFactory = null;
            commandFactory.Create<CheatOwnershipMsg>();
        }

        public static void RegisterWithDispatcher(ICommandDispatcher dispatcher)
        {
            // Registers CheatOwnershipMsg with the supplied dispatcher.
            dispatcher.RegisterCommand<CheatOwnershipMsg>();
        }
    }
}
