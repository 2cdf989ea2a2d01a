/*
 * Sends a ChangePlayerName log event with the requested name and a numeric Facebook flag, then
 * reports the outcome on the messenger hub. PrepareRequest copies the name and flag into public
 * fields, and HandleSuccessResponse reads those fields back. As a result, Success reflects what
 * was sent rather than anything in the response.
 */
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;
using Happy.Messages;
using Happy.Utils;
using UnityEngine;

namespace Crashers
{
    public class ChangePlayerNameCommand : GameSparksEventCommand<ChangePlayerNameMsg>
    {
        private const string LOG_TAG = "ChangePlayerNameCommand";
        private const string EVENT_CODE = "ChangePlayerName";
        private IHappyMessengerHub MessengerHub;

        /// <summary>
        /// Both fields hold the values from the most recent PrepareRequest. Before it runs they
        /// stay false and empty, and a later request overwrites what an earlier request's success
        /// would report.
        /// </summary>
        public bool facebookname = false;
        public string playerName = string.Empty;

        public ChangePlayerNameCommand(IHappyMessengerHub messageHub, UserAccount userAccount) 
            : base(LOG_TAG, EVENT_CODE)
        {
            MessengerHub = messageHub;
        }

        protected override void PrepareRequest(LogEventRequest request, ChangePlayerNameMsg message)
        {
            playerName = message.PlayerName;
            facebookname = message.FacebookName;
            request.SetEventAttribute("NewName", message.PlayerName);
            // The flag is sent as the number 1 or 0, not as a bool.
            if (message.FacebookName) {
                request.SetEventAttribute("FacebookName", 1);
            } else {
                request.SetEventAttribute("FacebookName", 0);
            }
        }

        protected override void HandleSuccessResponse(LogEventResponse response)
        {
            MessengerHub.Publish<ChangePlayerNameMsg.Success>(
                new ChangePlayerNameMsg.Success(this, playerName, facebookname));
        }

        protected override void HandleErrorResponse(LogEventResponse response)
        {
            // Failure carries no name, so subscribers cannot tell from this message which
            // requested name failed.
            MessengerHub.Publish<ChangePlayerNameMsg.Failure>(
                new ChangePlayerNameMsg.Failure(this));
        }

        public static void RegisterWithDispatcher(ICommandDispatcher dispatcher)
        {
            dispatcher.RegisterCommand<ChangePlayerNameMsg>();
        }

        public static void _ForceAoT()
        {
            CommandDispatcher commandDispatcher = null;
            commandDispatcher.RegisterCommand<ChangePlayerNameMsg>();
            CommandFactory commandFactory = null;
            commandFactory.Create<ChangePlayerNameMsg>();
        }
    }
}
