/*
 * Buys a power-up through a server event, then replaces the account's power items and balance with
 * the server's copies. PrepareRequest sends the power-up id, currency, confirmation flag and
 * session id, and stores the power-up, currency and sender in fields. Both handlers read those
 * fields, so they depend on PrepareRequest having run for the same purchase. Success publishes a
 * currency-change message with the before/after difference, a Success message naming the power-up,
 * and a purchase log to Nudge. Failure publishes a Failure message carrying the error and the
 * original sender.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Happy.Messages;
using Happy.Utils;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using Crashers.Telemetry;
using GameSparks.Core;

namespace Crashers
{
    public class BuyPowerUpCommand : GameSparksEventCommand<BuyPowerUpMsg>
    {

        private const string LOG_TAG = "BuyPowerUpCommand";
        private const string EventCode = "BuyPowerUp";
        /// <summary>
        /// Sender of the last prepared message, copied onto Failure messages as originalSender.
        /// </summary>
        public object SenderReference { get; private set; }

        private IHappyMessengerHub MessageHub;
        private UserAccount UserAccount;
        private INudge Nudge;
        /// <summary>
        /// UsedCurrency and PurchasedPowerUp are set by every PrepareRequest call, overwriting
        /// earlier values, and are read by both handlers.
        /// </summary>
        private CurrencyId UsedCurrency;
        private PowerUpInfo PurchasedPowerUp;

        public BuyPowerUpCommand(IHappyMessengerHub messageHub, UserAccount userAccount, PopupSystemUtils errorHandling, INudge nudge) :
            base(LOG_TAG, EventCode)
        {
            MessageHub = messageHub;
            UserAccount = userAccount;
            Nudge = nudge;
        }

        protected override void PrepareRequest(LogEventRequest request, BuyPowerUpMsg message)
        {
            // CarId is always sent as an empty string for this event.
            request.SetEventAttribute("CarId", string.Empty);
            request.SetEventAttribute("PowerUpId", message.PowerUp.Id);
            request.SetEventAttribute("CurrencyId", message.CurrencyId.ToString());
            // The confirmation flag is sent in its string form alongside the other attributes.
            request.SetEventAttribute("ConfirmedPurchase", message.Confirmed.ToString());
            request.SetEventAttribute("SessionId", UserAccount.SessionId);

            PurchasedPowerUp = message.PowerUp;
            UsedCurrency = message.CurrencyId;
            // The sender is stored here because the response handlers receive only the server
            // reply, not the original message.
            SenderReference = message.Sender;
        }

        protected override void HandleErrorResponse(LogEventResponse response)
        {
            // The Failure message is built from the stored currency and power-up, so it describes
            // the purchase prepared last.
            BuyPowerUpMsg.Failure failureMsg = new BuyPowerUpMsg.Failure(this, UsedCurrency, PurchasedPowerUp);
            failureMsg.error = response.Errors.GetString("locaId");
            failureMsg.originalSender = SenderReference;
            MessageHub.Publish(failureMsg);
            
            if (response.Errors.GetString("locaId") == "SESSION EXPIRED")
            {
                SessionEnder.EndSession();
            }
        }

        protected override void HandleSuccessResponse(LogEventResponse response)
        {
            List<PowerItem> powerItems = GetPowerItemsFromResponse(response);
            // The account's power-ups and sponsors are rebuilt from this list. If the reply had no
            // list, an empty list is still passed on.
            UserAccount.SetupPowerUpsAndSponsors(powerItems);

            Currency serverBalance = GetCurrencyFromResponse(response);
            // Snapshot of the current values, taken before the account's currency is replaced, so
            // the difference below compares old against new.
            Currency oldBalance = new Currency(UserAccount.Currency.SoftCurrency, UserAccount.Currency.HardCurrency);
            UserAccount.Currency = serverBalance;
            // The difference is new minus old for each currency. Example: 500 soft before and 350
            // soft from the server gives a soft difference of -150, so a spend shows as a negative
            // number.
            Currency diffBalance = new Currency(UserAccount.Currency.SoftCurrency - oldBalance.SoftCurrency, UserAccount.Currency.HardCurrency - oldBalance.HardCurrency);
            MessageHub.Publish(new PlayerCurrencyChangedMsg(this, oldBalance, diffBalance, true));

            var successMessage = new BuyPowerUpMsg.Success(this);
            successMessage.PowerUp = PurchasedPowerUp;
            MessageHub.Publish(successMessage);

            // HardCurrency purchases are logged as REAL_MONEY with the hard-currency cost. Any
            // other currency is logged as IN_GAME with the soft-currency cost; for example, a
            // power-up costing 200 soft logs 200.0.
            AdFresca.Purchase.Type purchaseType = UsedCurrency == CurrencyId.HardCurrency ? AdFresca.Purchase.Type.REAL_MONEY : AdFresca.Purchase.Type.IN_GAME;
            double amount = UsedCurrency == CurrencyId.HardCurrency ? System.Convert.ToDouble(PurchasedPowerUp.Cost.HardCurrency) : System.Convert.ToDouble(PurchasedPowerUp.Cost.SoftCurrency);

            // The power-up id is passed for both identifier arguments.
            Nudge.LogPurchase(purchaseType, PurchasedPowerUp.Id, PurchasedPowerUp.Id, amount);
        }

        private CarConfigValues GetCarFromResponse(LogEventResponse response)
        {
            GSData car = response.ScriptData.GetGSData("Car");
            if (car == null)
            {
                return null;
            }
            string carJson = car.JSON;
            var carData = JsonUtils.ToObject<CarConfigValues>(carJson);
            return carData;
        }

        /// <summary>
        /// Turns each GSData entry of "PowerItems" back into JSON and deserializes it into a
        /// PowerItem, keeping the server's order. A missing list is logged and yields an empty list
        /// rather than null.
        /// </summary>
        private List<PowerItem> GetPowerItemsFromResponse(LogEventResponse response)
        {
            List<GSData> powerItems = response.ScriptData.GetGSDataList("PowerItems");
            var powerItemList = new List<PowerItem>();
            if (powerItems == null)
            {
                Debug.LogError("Got null when trying to receive Power Items from the BuyPowerUp event.");
                return powerItemList;
            }

            foreach (GSData powerItemData in powerItems)
            {
                string powerItemJson = powerItemData.JSON;
                powerItemList.Add(JsonUtils.ToObject<PowerItem>(powerItemJson));
            }
            return powerItemList;
        }

        private Currency GetCurrencyFromResponse(LogEventResponse reponse)
        {
            string currencyJson = reponse.ScriptData.GetGSData("Currency").JSON;
            return JsonUtils.ToObject<Currency>(currencyJson);
        }

        public static void _ForceAoT()
        {
            CommandDispatcher dispatcher = null;
            dispatcher.RegisterCommand<BuyPowerUpMsg>();
            CommandFactory factory = null;
            factory.Create<BuyPowerUpMsg>();
        }

        /// <summary>
        /// Registers this command's message type with the dispatcher it is given.
        /// </summary>
        public static void RegisterWithDispatcher(ICommandDispatcher dispatcher)
        {
            dispatcher.RegisterCommand<BuyPowerUpMsg>();
        }
    }
}
