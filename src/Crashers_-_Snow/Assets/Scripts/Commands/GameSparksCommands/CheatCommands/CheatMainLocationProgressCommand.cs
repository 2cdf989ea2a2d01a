/*
 * Sends a CheatMainLocationProgress log event with a weight class and a new progress value, and
 * reports the outcome as Success or Failure on the messenger hub. The response body is not read
 * and local account state is not changed here.
 */
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using Happy.Messages;

namespace Crashers
{
    public class CheatMainLocationProgressCommand : GameSparksEventCommand<CheatMainLocationProgressMsg>
    {
        private const string LOG_TAG = "CheatMainLocationProgressCommand";
        private const string EVENT_CODE = "CheatMainLocationProgress";
        private IHappyMessengerHub MessageHub;

        public CheatMainLocationProgressCommand(IHappyMessengerHub messageHub, UserAccount userAccount) : base(LOG_TAG, EVENT_CODE)
        {
            MessageHub = messageHub;
        }

        protected override void PrepareRequest(LogEventRequest request, CheatMainLocationProgressMsg message)
        {
            // Both values are passed through unchanged; no validation of weight class or progress
            // happens in this class.
            request.SetEventAttribute("WeightClass", message.WeightClass);
            request.SetEventAttribute("NewProgress", message.NewProgress);
        }

        protected override void HandleErrorResponse(LogEventResponse response)
        {
            // Failure carries no error text, unlike the commands here that read CheatError from
            // the response.
            MessageHub.Publish<CheatMainLocationProgressMsg.Failure>(new CheatMainLocationProgressMsg.Failure(this));
        }

        protected override void HandleSuccessResponse(LogEventResponse response)
        {
            MessageHub.Publish<CheatMainLocationProgressMsg.Success>(new CheatMainLocationProgressMsg.Success(this));
        }

        public static void _ForceAoT()
        {
            CommandDispatcher commandDispatcher = null;
            commandDispatcher.RegisterCommand<CheatMainLocationProgressMsg>();
            CommandFactory commandFactory = null;
            commandFactory.Create<CheatMainLocationProgressMsg>();
        }

        public static void RegisterWithDispatcher(ICommandDispatcher dispatcher)
        {
            // Registers CheatMainLocationProgressMsg with the supplied dispatcher.
            dispatcher.RegisterCommand<CheatMainLocationProgressMsg>();
        }
    }
}
