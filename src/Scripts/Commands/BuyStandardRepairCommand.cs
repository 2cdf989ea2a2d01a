/*
 * Buys a standard repair through a server event that carries only the session id. On success the
 * player's health data and balance are taken from the reply, the account raises its change
 * message, and a Success message follows. On failure a Failure message with no details is
 * published, and a "SESSION EXPIRED" error ends the session.
 */
using Happy.Messages;
using Happy.Utils;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;

namespace Crashers
{
    public class BuyStandardRepairCommand : GameSparksEventCommand<BuyStandardRepairMsg>
    {
        private const string LOG_TAG = "BuyStandardRepairCommand";
        private const string EventCode = "BuyStandardRepair";

        private IHappyMessengerHub MessengerHub;
        private UserAccount UserAccount;

        public BuyStandardRepairCommand(IHappyMessengerHub messengerHub, UserAccount userAccount) :
            base(LOG_TAG, EventCode)
        {
            MessengerHub = messengerHub;
            UserAccount = userAccount;
        }

        protected override void PrepareRequest(LogEventRequest request, BuyStandardRepairMsg message)
        {
            // Nothing from the message is sent; the server receives only the session id.
            request.SetEventAttribute("SessionId", UserAccount.SessionId);
        }

        protected override void HandleErrorResponse(LogEventResponse response)
        {
            // The Failure message carries no error details; locaId is read only to detect an
            // expired session.
            MessengerHub.Publish(new BuyStandardRepairMsg.Failure(this));
            
            if (response.Errors.GetString("locaId") == "SESSION EXPIRED")
            {
                SessionEnder.EndSession();
            }
        }

        protected override void HandleSuccessResponse(LogEventResponse response)
        {
            // Health data and currency are both applied before TriggerChangeMessage, so listeners
            // see them updated together. No separate currency-difference message is published
            // here.
            UserAccount.UpdatePlayerHealthData(GetHealthDataFromResponse(response));
            UserAccount.Currency = GetCurrencyFromResponse(response);
            UserAccount.TriggerChangeMessage();
            MessengerHub.Publish(new BuyStandardRepairMsg.Success(this));
        }

        /// <summary>
        /// When the reply has no "PlayerHealthData" object, the account's current health data is
        /// returned, so the update above reapplies the existing values.
        /// </summary>
        private PlayerHealthData GetHealthDataFromResponse(LogEventResponse response)
        {
            GSData healthDataListJSON = response.ScriptData.GetGSData("PlayerHealthData");
            if (healthDataListJSON == null)
            {
                return UserAccount.PlayerHealthData;
            }
            string healthDataJSON = healthDataListJSON.JSON;
            var healthData = JsonUtils.ToObject<PlayerHealthData>(healthDataJSON);
            return healthData;
        }

        private Currency GetCurrencyFromResponse(LogEventResponse response)
        {
            // The "Currency" object's JSON is deserialized into a new Currency that replaces the
            // account's balance.
            string currencyJson = response.ScriptData.GetGSData("Currency").JSON;
            return JsonUtils.ToObject<Currency>(currencyJson);
        }

        public static void _ForceAoT()
        {
            CommandDispatcher dispatcher = null;
            dispatcher.RegisterCommand<BuyStandardRepairMsg>();
            CommandFactory factory = null;
            factory.Create<BuyStandardRepairMsg>();
        }

        /// <summary>
        /// Registers this command's message type with the dispatcher it is given.
        /// </summary>
        public static void RegisterWithDispatcher(ICommandDispatcher dispatcher)
        {
            dispatcher.RegisterCommand<BuyStandardRepairMsg>();
        }
    }
}
