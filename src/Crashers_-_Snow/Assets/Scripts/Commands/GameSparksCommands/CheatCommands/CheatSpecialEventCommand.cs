/*
 * Sends a CheatSpecialEvent log event with no attributes. The server's answer is relayed as
 * Success, or as Failure carrying the CheatError text from the response errors.
 */
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using Happy.Messages;

namespace Crashers
{
    public class CheatSpecialEventCommand : GameSparksEventCommand<CheatSpecialEventMsg>
    {
        private const string LOG_TAG = "CheatSpecialEventCommand";
        private const string EVENT_CODE = "CheatSpecialEvent";
        private IHappyMessengerHub MessageHub;
        private UserAccount UserAccount;

        public CheatSpecialEventCommand(IHappyMessengerHub messageHub, UserAccount userAccount) : base(LOG_TAG, EVENT_CODE)
        {
            UserAccount = userAccount;
            MessageHub = messageHub;
        }

        /// <summary>
        /// Left empty, so the event goes out with its event code and no attributes.
        /// </summary>
        protected override void PrepareRequest(LogEventRequest request, CheatSpecialEventMsg message)
        {
        }

        protected override void HandleErrorResponse(LogEventResponse response)
        {
            // Failure's Error holds the CheatError string from the response, giving subscribers
            // the server's reason text.
            MessageHub.Publish<CheatSpecialEventMsg.Failure>(new CheatSpecialEventMsg.Failure(this, response.Errors.GetString("CheatError")));
        }

        protected override void HandleSuccessResponse(LogEventResponse response)
        {
            // Success carries nothing from the response.
            MessageHub.Publish<CheatSpecialEventMsg.Success>(new CheatSpecialEventMsg.Success(this));
        }

        public static void _ForceAoT()
        {
            CommandDispatcher commandDispatcher = null;
            commandDispatcher.RegisterCommand<CheatSpecialEventMsg>();
            CommandFactory commandFactory = null;
            commandFactory.Create<CheatSpecialEventMsg>();
        }

        public static void RegisterWithDispatcher(ICommandDispatcher dispatcher)
        {
            // Registers CheatSpecialEventMsg with the supplied dispatcher.
            dispatcher.RegisterCommand<CheatSpecialEventMsg>();
        }
    }
}
