/*
 * Asks the server, through a CheatCompleteDailyQuest log event, to complete the daily quest at a
 * given index. The result is relayed as Success or Failure on the messenger hub. Nothing from the
 * response is read and no local account state is changed here.
 */
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using Happy.Messages;

namespace Crashers.Commands
{
    class CheatCompleteDailyQuestCommand : GameSparksEventCommand<CheatCompleteDailyQuestMsg>
    {
        private const string LOG_TAG = "CheatCompleteDailyQuestCommand";
        private const string EVENT_CODE = "CheatCompleteDailyQuest";
        private IHappyMessengerHub MessengerHub;

        public CheatCompleteDailyQuestCommand(IHappyMessengerHub messengerHub, UserAccount userAccount) : base(LOG_TAG, EVENT_CODE)
        {
            MessengerHub = messengerHub;
        }

        protected override void PrepareRequest(LogEventRequest request, CheatCompleteDailyQuestMsg message)
        {
            // The index is sent exactly as given, with no range check in this class.
            request.SetEventAttribute("DailyQuestIndex", message.DailyQuestIndex);
        }

        protected override void HandleErrorResponse(LogEventResponse response)
        {
            // Failure and Success carry nothing beyond the sender.
            MessengerHub.Publish<CheatCompleteDailyQuestMsg.Failure>(new CheatCompleteDailyQuestMsg.Failure(this));
        }

        protected override void HandleSuccessResponse(LogEventResponse response)
        {
            MessengerHub.Publish<CheatCompleteDailyQuestMsg.Success>(new CheatCompleteDailyQuestMsg.Success(this));
        }

        public static void _ForceAoT()
        {
            CommandDispatcher commandDispatcher = null;
            commandDispatcher.RegisterCommand<CheatCompleteDailyQuestMsg>();
            CommandFactory commandFactory = null;
            commandFactory.Create<CheatCompleteDailyQuestMsg>();
        }

        public static void RegisterWithDispatcher(ICommandDispatcher dispatcher)
        {
            // Registers CheatCompleteDailyQuestMsg with the supplied dispatcher.
            dispatcher.RegisterCommand<CheatCompleteDailyQuestMsg>();
        }
    }
}
