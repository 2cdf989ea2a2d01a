/*
 * Buys a multiplayer ticket through a server event and copies the server's answer into the local
 * account. PrepareRequest adds the chosen currency and the account's session id to the event. The
 * reply is then passed to one of the two handlers. On success, the returned ticket info and
 * balance replace the account's values, then a change notification and a Success message go out.
 * On failure, an error popup is shown, a Failure message carries the server's locaId, and a
 * "SESSION EXPIRED" error ends the session.
 */
using Happy.Messages;
using Happy.Utils;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;
using Crashers.GameStates.Menu;

namespace Crashers.Commands
{
    public class BuyMultiplayerTicketCommand : GameSparksEventCommand<BuyMultiplayerTicketMsg>
    {
        private const string LOG_TAG = "BuyMultiplayerTicketCommand";
        private const string EVENT_CODE = "BuyMPTicket";

        private IHappyMessengerHub MessengerHub;
        private UserAccount UserAccount;
        private PopupSystemUtils ErrorHandling;

        public BuyMultiplayerTicketCommand(IHappyMessengerHub messengerHub, UserAccount userAccount,
                                           PopupSystemUtils errorHandling) :
            base(LOG_TAG, EVENT_CODE)
        {
            MessengerHub = messengerHub;
            UserAccount = userAccount;
            ErrorHandling = errorHandling;
        }

        protected override void PrepareRequest(LogEventRequest request, BuyMultiplayerTicketMsg message)
        {
            // The currency goes out in its string form; the session id comes from the account, not
            // from the message.
            request.SetEventAttribute("CurrencyId", message.CurrencyId.ToString());
            request.SetEventAttribute("SessionId", UserAccount.SessionId);
        }

        protected override void HandleErrorResponse(LogEventResponse response)
        {
            ErrorHandling.ShowDefaultGSErrorResponsePopup(response, ArenaStateId.Overview, null);
            // The popup is shown first, then the Failure message is published carrying the
            // server's locaId so listeners can tell which error occurred.
            MessengerHub.Publish(new BuyMultiplayerTicketMsg.Failure(this) { error = response.Errors.GetString("locaId") });
            
            // This is an exact, case-sensitive match. The session is ended only after the Failure
            // message has been published, so listeners still receive it.
            if (response.Errors.GetString("locaId") == "SESSION EXPIRED")
            {
                SessionEnder.EndSession();
            }
        }

        protected override void HandleSuccessResponse(LogEventResponse response)
        {
            Currency currency = GetCurrencyFromResponse(response);
            GSData ticketData = response.ScriptData.GetObject("MultiplayerTickets");
            // The nested GSData object is turned back into JSON text and deserialized into
            // MultiplayerTicketInfo.
            MultiplayerTicketInfo ticketInfo = JsonUtils.ToObject<MultiplayerTicketInfo>(ticketData.JSON);
            UserAccount.MultiplayerTickets = ticketInfo;
            UserAccount.Currency = currency;
            // Both account fields are assigned before the change message fires, so listeners see
            // the new tickets and balance together. The Success message then carries the same
            // ticket info instance.
            UserAccount.TriggerChangeMessage();
            MessengerHub.Publish(new BuyMultiplayerTicketMsg.Success(this, ticketInfo));
        }

        /// <summary>
        /// Reads the "Currency" object from the reply's script data and deserializes its JSON form
        /// into a Currency.
        /// </summary>
        private Currency GetCurrencyFromResponse(LogEventResponse response)
        {
            string currencyJson = response.ScriptData.GetObject("Currency").JSON;
            return JsonUtils.ToObject<Currency>(currencyJson);
        }

        public static void _ForceAoT()
        {
            CommandDispatcher dispatcher = null;
            dispatcher.RegisterCommand<BuyMultiplayerTicketMsg>();
            CommandFactory factory = null;
            factory.Create<BuyMultiplayerTicketMsg>();
        }

        /// <summary>
        /// Registers this command's message type with the dispatcher it is given.
        /// </summary>
        public static void RegisterWithDispatcher(ICommandDispatcher dispatcher)
        {
            dispatcher.RegisterCommand<BuyMultiplayerTicketMsg>();
        }
    }
}
