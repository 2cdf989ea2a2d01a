/*
 * Sends a CheatCurrency log event carrying a currency payload serialized to JSON plus an action
 * type. On success it replaces the local account's currency and unlocks with what the server
 * returns. HandleSuccessResponse first applies any Unlocks list, then deserializes the Currency
 * object and assigns it to UserAccount. It then triggers the account change message and finally
 * publishes Success. Errors publish Failure and leave the account unchanged.
 */
using System.Collections.Generic;
using Happy.Messages;
using UnityEngine;
using Happy.Utils;
using GameSparks.Api.Requests;
using GameSparks.Core;
using GameSparks.Api.Responses;

namespace Crashers
{
    public class CheatCurrencyCommand : GameSparksEventCommand<CheatCurrencyMsg>
    {
        private const string LOG_TAG = "CheatCurrencyCommand";
        private const string EVENT_CODE = "CheatCurrency";
        private IHappyMessengerHub MessageHub;
        private UserAccount UserAccount;

        public CheatCurrencyCommand(IHappyMessengerHub messageHub, UserAccount userAccount) : base(LOG_TAG, EVENT_CODE)
        {
            MessageHub = messageHub;
            UserAccount = userAccount;
        }

        protected override void PrepareRequest(LogEventRequest request, CheatCurrencyMsg message)
        {
            // Currency travels as a single JSON string attribute, while ActionType is passed
            // through as its own attribute value.
            string convertedJson = JsonUtils.ToJson(message.Currency);
            request.SetEventAttribute("Currency", convertedJson);
            request.SetEventAttribute("ActionType", message.ActionType);
        }

        protected override void HandleErrorResponse(LogEventResponse response)
        {
            MessageHub.Publish<CheatCurrencyMsg.Failure>(new CheatCurrencyMsg.Failure(this));
        }

        protected override void HandleSuccessResponse(LogEventResponse response)
        {
            // Unlocks are applied before the currency. If parsing them throws, the currency is not
            // replaced and Success is not published.
            GetUnlocksFromResponse(response);

            Currency currency = GetCurrencyFromresponse(response);
            UserAccount.Currency = currency;
            // Triggered after the assignment so the change notification sees the new currency.
            UserAccount.TriggerChangeMessage();

            MessageHub.Publish<CheatCurrencyMsg.Success>(new CheatCurrencyMsg.Success(this));
        }

        /// <summary>
        /// Reads the response for the passed in unlocks and updates the user account.
        /// </summary>
        /// <param name="response"></param>
        private void GetUnlocksFromResponse(LogEventResponse response)
        {
            // A missing Unlocks key leaves the account's unlocks as they are, whereas a present
            // but empty list is still passed to SetUnlocks.
            if (response.ScriptData.ContainsKey("Unlocks"))
            {
                // Each string must be an UnlockId name. Enum.Parse throws on any other value,
                // which aborts conversion of the whole list.
                List<UnlockId> unlocks = response.ScriptData.GetStringList("Unlocks").ConvertAll<UnlockId>(s => (UnlockId)System.Enum.Parse(typeof(UnlockId), s));
                UserAccount.SetUnlocks(unlocks);
            }
        }

        private Currency GetCurrencyFromresponse(LogEventResponse response)
        {
            // Expects a Currency object in ScriptData. Its JSON text is deserialized into a new
            // Currency, which replaces the account's value rather than being merged into it.
            string rawCurrencyData = response.ScriptData.GetObject("Currency").JSON;
            return JsonUtils.ToObject<Currency>(rawCurrencyData);
        }

        public static void _ForceAoT()
        {
            CommandDispatcher commandDispatcher = null;
            commandDispatcher.RegisterCommand<CheatCurrencyMsg>();
            CommandFactory commandFactory = null;
            commandFactory.Create<CheatCurrencyMsg>();
        }

        public static void RegisterWithDispatcher(ICommandDispatcher dispatcher)
        {
            dispatcher.RegisterCommand<CheatCurrencyMsg>();
        }
    }
}
