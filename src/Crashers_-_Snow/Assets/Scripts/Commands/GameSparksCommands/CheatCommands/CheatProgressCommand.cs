/*
 * Uploads a progress save through a CheatProgress log event. On success it overwrites the local
 * account with the UserAccount object the server sends back. The success path copies the returned
 * data in with SetData, publishes Success, triggers the account change message, moves to the
 * hideout overview state and finally runs CheckUnlocks.
 */
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;
using Happy.Messages;
using Happy.Utils;

namespace Crashers
{
    public class CheatProgressCommand : GameSparksEventCommand<CheatProgressMsg>
    {
        private const string LOG_TAG = "CheatProgressCommand";
        private const string EVENT_CODE = "CheatProgress";
        private IHappyMessengerHub MessageHub;
        private UserAccount UserAccount;

        public CheatProgressCommand(IHappyMessengerHub messageHub, UserAccount userAccount) : base(LOG_TAG, EVENT_CODE)
        {
            UserAccount = userAccount;
            MessageHub = messageHub;
        }

        protected override void PrepareRequest(LogEventRequest request, CheatProgressMsg message)
        {
            request.SetEventAttribute("ProgressSave", message.ProgressSave);
        }

        protected override void HandleErrorResponse(LogEventResponse response)
        {
            // The error text comes from the CheatError key of the response's Errors, so Failure
            // can carry the server's reason.
            MessageHub.Publish<CheatProgressMsg.Failure>(new CheatProgressMsg.Failure(this, response.Errors.GetString("CheatError")));
        }

        protected override void HandleSuccessResponse(LogEventResponse response)
        {
            GSData returnedAccountData = response.ScriptData.GetObject("UserAccount");
            // The returned account is deserialized into a separate instance and then copied into
            // the held one with SetData, so the held instance is updated in place rather than
            // replaced.
            UserAccount returnedUserAccount = JsonUtils.ToObject<UserAccount>(returnedAccountData.JSON);

            UserAccount.SetData(returnedUserAccount);
            MessageHub.Publish(new CheatProgressMsg.Success(this));
            UserAccount.TriggerChangeMessage();
            // The state string is a fixed path sent with the hideout message, and CheckUnlocks
            // runs only after that message is published.
            MessageHub.Publish(new HideoutStateEnteredMessage(this, "State://Menu/Hideout/Overview"));

            UserAccount.CheckUnlocks();
        }

        public static void _ForceAoT()
        {
            CommandDispatcher commandDispatcher = null;
            commandDispatcher.RegisterCommand<CheatProgressMsg>();
            CommandFactory commandFactory = null;
            commandFactory.Create<CheatProgressMsg>();
        }

        public static void RegisterWithDispatcher(ICommandDispatcher dispatcher)
        {
            dispatcher.RegisterCommand<CheatProgressMsg>();
        }
    }
}
