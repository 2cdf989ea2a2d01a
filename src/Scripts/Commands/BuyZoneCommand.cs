/*
 * Buys a zone through a server event that carries the zone id and session id. On success the
 * account's whole zone map is replaced with the server's. The balance is then updated and a
 * currency-change message with the difference is published. On failure the locaId is logged, a
 * Failure message carries it, and a "SESSION EXPIRED" error ends the session.
 */
using System.Collections.Generic;
using UnityEngine;
using Happy.Messages;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using Happy.Utils;

namespace Crashers.Commands
{
    public class BuyZoneCommand : GameSparksEventCommand<BuyZoneMessage>
    {
        private const string LOG_TAG = "BuyZoneCommand";
        private const string EVENT_CODE = "BuyZone";
        private const string LOCA_ID = "Loading_Purchase_Zone";

        private IHappyMessengerHub MessengerHub;
        private UserAccount UserAccount;

        public BuyZoneCommand(IHappyMessengerHub messengerHub, UserAccount userAccount, PopupSystemUtils popupUtils, IBalanceDataProvider bdp) :
            base(LOG_TAG, EVENT_CODE)
        {
            MessengerHub = messengerHub;
            UserAccount = userAccount;
        }

        protected override void PrepareRequest(LogEventRequest request, BuyZoneMessage message)
        {
            // The zone id comes from the message; the session id comes from the account.
            request.SetEventAttribute("ZoneId", message.ZoneId);
            request.SetEventAttribute("SessionId", UserAccount.SessionId);
        }

        protected override void HandleErrorResponse(LogEventResponse response)
        {
            // The locaId is logged as an error before it is read into the variable below and
            // passed on.
            Debug.LogError("BuyZoneCommand - HandleErrorResponse\nresponse - " + response.Errors.GetString("locaId"));
            string locaId = response.Errors.GetString("locaId");
            // The Failure message carries the locaId so listeners can show or branch on the
            // specific error.
            MessengerHub.Publish(new BuyZoneMessage.Failure(this, locaId));

            // Exact string match; the session ends only after the Failure message has been
            // published.
            if (locaId == "SESSION EXPIRED")
            {
                SessionEnder.EndSession();
            }
        }

        protected override void HandleSuccessResponse(LogEventResponse response)
        {
            Dictionary<string, ZoneInfo> zones = GetZonesFromResponse(response);
            // The whole dictionary is replaced, so zones missing from the reply are no longer in
            // the account.
            UserAccount.Zones = zones;
            // Values are copied before the server balance replaces them.
            Currency oldBalance = new Currency(UserAccount.Currency.SoftCurrency, UserAccount.Currency.HardCurrency);
            Currency serverBalance = GetCurrencyFromResponse(response);
            UserAccount.Currency = serverBalance;
            // New minus old for each currency. Example: 1000 soft before and 600 from the server
            // gives -400 soft, with hard unchanged at 0.
            Currency diffBalance = new Currency(UserAccount.Currency.SoftCurrency - oldBalance.SoftCurrency, UserAccount.Currency.HardCurrency - oldBalance.HardCurrency);
            MessengerHub.Publish(new PlayerCurrencyChangedMsg(this, oldBalance, diffBalance, true));
        }

        private Dictionary<string, ZoneInfo> GetZonesFromResponse(LogEventResponse response)
        {
            // The "ZoneData" object's JSON is deserialized into a map from string keys to
            // ZoneInfo.
            string usrZones = response.ScriptData.GetObject("ZoneData").JSON;
            return JsonUtils.ToObject<Dictionary<string, ZoneInfo>>(usrZones);
        }

        private Currency GetCurrencyFromResponse(LogEventResponse response)
        {
            string currencyJson = response.ScriptData.GetObject("Currency").JSON;
            return JsonUtils.ToObject<Currency>(currencyJson);
        }

        public static void _ForceAoT()
        {
            CommandDispatcher dispatcher = null;
            dispatcher.RegisterCommand<BuyZoneMessage>();
            CommandFactory factory = null;
            factory.Create<BuyZoneMessage>();
        }

        /// <summary>
        /// Registers this command's message type with the dispatcher it is given.
        /// </summary>
        public static void RegisterWithDispatcher(ICommandDispatcher dispatcher)
        {
            dispatcher.RegisterCommand<BuyZoneMessage>();
        }
    }
}
