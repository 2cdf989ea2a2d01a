/*
 * Loads the player's standing on one multiplayer ladder from the GameSparks
 * GetMultiplayerLadderData event, sending the requested LadderId. On success it reads progress,
 * place, crate availability, ticket info and opponents from script data, writes them into
 * UserAccount through small helper setters, and then publishes GetMultiplayerLadderDataMsg.Success
 * carrying the same values. Error responses publish Failure, and the injected popup utilities are
 * not stored.
 */
using Happy.Messages;
using Happy.Utils;
using GameSparks.Core;
using Zenject;
using System.Collections.Generic;
using UnityEngine;
using Crashers.Messages;

namespace Crashers
{
    public class GetMultiplayerLadderDataCommand : GameSparksEventCommand<GetMultiplayerLadderDataMsg>
    {
        private const string LOG_TAG = "GetMultiplayerLadderDataCommand";
        private const string EVENT_CODE = "GetMultiplayerLadderData";
        private const string LOCA_ID = "UI_Arena_Loading"; 

        IHappyMessengerHub MessengerHub;
        UserAccount UserAccount;

        public GetMultiplayerLadderDataCommand(IHappyMessengerHub messengerHub, UserAccount userAccount, PopupSystemUtils popupUtils) : base(LOG_TAG, EVENT_CODE) {
            MessengerHub = messengerHub;
            UserAccount = userAccount;
        }

        protected override void PrepareRequest(GameSparks.Api.Requests.LogEventRequest request, GetMultiplayerLadderDataMsg message) 
        {
            // The server answers for one ladder only, chosen by the message's LadderId.
            request.SetEventAttribute("LadderId", message.LadderId);
        }
        
        protected override void HandleErrorResponse(GameSparks.Api.Responses.LogEventResponse response) 
        {
            this.MessengerHub.Publish(new GetMultiplayerLadderDataMsg.Failure(this));
        }

        protected override void HandleSuccessResponse(GameSparks.Api.Responses.LogEventResponse response) 
        {
            // .Value on each nullable means LadderProgress, LadderPlace and MysteryCrateAvailable
            // must all be present; a missing one throws before anything is written to the account.
            int progress = response.ScriptData.GetInt("LadderProgress").Value;
            int ladderPlace = response.ScriptData.GetInt("LadderPlace").Value;
            bool crateAvailable = response.ScriptData.GetBoolean("MysteryCrateAvailable").Value;

            GSData ticketData = response.ScriptData.GetObject("MultiplayerTickets");
            // MultiplayerTickets is parsed from its JSON text into MultiplayerTicketInfo by field
            // name.
            MultiplayerTicketInfo ticketInfo = JsonUtils.ToObject<MultiplayerTicketInfo>(ticketData.JSON);

            GSData opponentData = response.ScriptData.GetObject("Opponents");
            // Opponents arrives as an object whose keys map to opponent records; it is parsed as a
            // dictionary and only the values are kept, so {"a": {...}, "b": {...}} yields two
            // opponents.
            Dictionary<string, OpponentData> opponents = JsonUtils.ToObject<Dictionary<string, OpponentData>>(opponentData.JSON);

            List<OpponentData> opponentList = new List<OpponentData>();
            foreach (var key in opponents.Keys)
            {
                // Each parsed value is wrapped in a new OpponentData built from it before going
                // into the list.
                opponentList.Add(new OpponentData(opponents[key]));
            }

            // All account writes happen after parsing has finished, so a malformed ticket or
            // opponent payload throws before the account is touched.
            this.SetLadderProgress(progress);
            this.SetLadderPlace(ladderPlace);
            this.SetCrateStatus(crateAvailable);
            this.SetTicketStatus(ticketInfo);
            
            // The opponent list stored on the account is the same instance that is sent in the
            // Success message.
            UserAccount.PossibleMultiplayerOpponenets = opponentList;

            // Published last, so listeners reading UserAccount already see the new ladder state.
            this.MessengerHub.Publish(new GetMultiplayerLadderDataMsg.Success(this, progress, ladderPlace, crateAvailable, opponentList, ticketInfo));
        }

        /// <summary>
        /// Each helper forwards a single value to UserAccount, one field or setter per helper.
        /// </summary>
        void SetTicketStatus(MultiplayerTicketInfo ticketInfo){
            this.UserAccount.MultiplayerTickets = ticketInfo;
        }

        void SetLadderProgress(int ladderProgress)
        {
            this.UserAccount.SetCurrentLadderProgress(ladderProgress);
        }

        void SetLadderPlace(int ladderPlace){
            this.UserAccount.SetCurrentLadderPlace(ladderPlace);
        }

        void SetCrateStatus(bool mysteryCrateAvailable){
            this.UserAccount.SetCurrentLadderMysterCrateAbailability(mysteryCrateAvailable);
        }

        public static void _ForceAoT()
        {
            // Commands
            CommandDispatcher dispatcher = null;
            dispatcher.RegisterCommand<GetMultiplayerLadderDataMsg>();

            // Signals
            CommandFactory commandFactory = null;
            commandFactory.Create<GetMultiplayerLadderDataMsg>();
        }

        public static void RegisterWithDispatcher(ICommandDispatcher dispatcher)
        {
            dispatcher.RegisterCommand<GetMultiplayerLadderDataMsg>();
        }
    }
}
