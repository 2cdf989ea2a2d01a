/*
 * Asks the server, with a CheatResetSpecificDailyQuest log event, to reset the daily quest at one
 * index, then publishes Success or Failure on the messenger hub. The response body is not read and
 * no local state changes.
 */
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using Happy.Messages;

namespace Crashers.Commands
{
    class CheatResetSpecificDailyQuestCommand : GameSparksEventCommand<CheatResetSpecificDailyQuestMsg>
    {
        private const string LOG_TAG = "CheatResetSpecificDailyQuestCommand";
        private const string EVENT_CODE = "CheatResetSpecificDailyQuest";
        private IHappyMessengerHub MessengerHub;

        public CheatResetSpecificDailyQuestCommand(IHappyMessengerHub messengerHub, UserAccount userAccount) : base(LOG_TAG, EVENT_CODE)
        {
            MessengerHub = messengerHub;
        }

        protected override void PrepareRequest(LogEventRequest request, CheatResetSpecificDailyQuestMsg message)
        {
            // Only the index is sent, with no bounds check in this class.
            request.SetEventAttribute("DailyQuestIndex", message.DailyQuestIndex);
        }

        protected override void HandleErrorResponse(LogEventResponse response)
        {
            // Failure carries no error text, only the sender.
            MessengerHub.Publish<CheatResetSpecificDailyQuestMsg.Failure>(new CheatResetSpecificDailyQuestMsg.Failure(this));
        }

        protected override void HandleSuccessResponse(LogEventResponse response)
        {
            // Success likewise carries nothing from the response.
            MessengerHub.Publish<CheatResetSpecificDailyQuestMsg.Success>(new CheatResetSpecificDailyQuestMsg.Success(this));
        }

        public static void _ForceAoT()
        {
            CommandDispatcher commandDispatcher = null;
            commandDispatcher.RegisterCommand<CheatResetSpecificDailyQuestMsg>();
            CommandFactory commandFactory = null;
            commandFactory.Create<CheatResetSpecificDailyQuestMsg>();
        }

        public static void RegisterWithDispatcher(ICommandDispatcher dispatcher)
        {
            // Registers CheatResetSpecificDailyQuestMsg with the supplied dispatcher.
            dispatcher.RegisterCommand<CheatResetSpecificDailyQuestMsg>();
        }
    }
}
