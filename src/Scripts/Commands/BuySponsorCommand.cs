/*
 * Buys a sponsor through a server event and then syncs power items, balance and a sponsor-shop
 * unlock from the reply. PrepareRequest sends the sponsor id, currency, confirmation flag and
 * session id, and stores the sponsor, currency and sender in fields for the handlers. On success
 * the account's power items and currency are replaced with the server's copies. A currency-change
 * message with the difference is published. The sponsor-shop intro may be marked done, then
 * Success is published and the purchase is logged to Nudge. On failure the error details from the
 * reply are copied into a Failure message, and a "SESSION EXPIRED" error ends the session.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Happy.Messages;
using Happy.Utils;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;
using Crashers.Telemetry;

namespace Crashers
{
    public class BuySponsorCommand : GameSparksEventCommand<BuySponsorMsg>
    {
        private const string LOG_TAG = "BuySponsorCommand";
        private const string EVENT_CODE = "BuySponsor";
        /// <summary>
        /// Sender of the last prepared message; the error handler copies it onto the Failure
        /// message as originalSender.
        /// </summary>
        public object SenderReference { get; private set; }

        private IHappyMessengerHub MessageHub;
        private UserAccount UserAccount;
        private INudge Nudge;

        /// <summary>
        /// PurchasedSponsor and UsedCurrency are overwritten by every PrepareRequest call and read
        /// when the purchase is logged after success.
        /// </summary>
        private SponsorInfo PurchasedSponsor;
        private CurrencyId UsedCurrency;

        public BuySponsorCommand(IHappyMessengerHub messageHub, UserAccount userAccount,
            PopupSystemUtils errorHandling, INudge nudge) :
            base(LOG_TAG, EVENT_CODE)
        {
            this.MessageHub = messageHub;
            this.UserAccount = userAccount;
            this.Nudge = nudge;
        }

        protected override void PrepareRequest(LogEventRequest request, BuySponsorMsg message)
        {
            // CarId is always sent as an empty string for this event.
            request.SetEventAttribute("CarId", string.Empty);
            request.SetEventAttribute("SponsorId", message.Sponsor.Id);
            request.SetEventAttribute("CurrencyId", message.CurrencyId.ToString());
            // The confirmation flag is sent in its string form.
            request.SetEventAttribute("ConfirmedPurchase", message.Confirmed.ToString());
            request.SetEventAttribute("SessionId", UserAccount.SessionId);

            this.PurchasedSponsor = message.Sponsor;
            this.UsedCurrency = message.CurrencyId;
            SenderReference = message.Sender;
        }

        protected override void HandleErrorResponse(LogEventResponse response)
        {
            // The Failure message copies locaId, driverId, weightId and sponsorId from the reply's
            // error data, plus the stored sender.
            BuySponsorMsg.Failure failureMsg = new BuySponsorMsg.Failure(this);
            failureMsg.error = response.Errors.GetString("locaId");
            failureMsg.driver = response.Errors.GetString("driverId");
            failureMsg.weightId = response.Errors.GetString("weightId");
            failureMsg.sponsorId = response.Errors.GetString("sponsorId");
            failureMsg.originalSender = SenderReference;
            MessageHub.Publish(failureMsg);
            
            // This is an exact string match. It runs after the Failure message is published, so
            // listeners still get the error before the session ends.
            if (response.Errors.GetString("locaId") == "SESSION EXPIRED")
            {
                SessionEnder.EndSession();
            }
        }

        protected override void HandleSuccessResponse(LogEventResponse response)
        {
            List<PowerItem> powerItems = GetPowerItemsFromResponse(response);
            // The power-up and sponsor setup is rebuilt from the server's list. An absent list
            // arrives here as an empty list.
            UserAccount.SetupPowerUpsAndSponsors(powerItems);

            Currency serverBalance = GetCurrencyFromresponse(response);
            // Values are copied before the server balance replaces them, so the difference is new
            // minus old. Example: 80 hard before and 70 hard after gives a hard difference of -10.
            Currency oldBalance = new Currency(UserAccount.Currency.SoftCurrency, UserAccount.Currency.HardCurrency);
            UserAccount.Currency = serverBalance;
            Currency diffBalance = new Currency(UserAccount.Currency.SoftCurrency - oldBalance.SoftCurrency, UserAccount.Currency.HardCurrency - oldBalance.HardCurrency);
            MessageHub.Publish(new PlayerCurrencyChangedMsg(this, oldBalance, diffBalance, true));
            
            // The intro is marked done only while it is still locked and no tutorial is running.
            // This happens before Success is published, so Success listeners see the new unlock
            // state.
            if (UserAccount.UnlockSystem.IsLocked(UnlockId.SponsorShopIntroDone) && !TutorialEntry.IsAnyTutorialRunning())
            {
                UserAccount.SetPersistentUnlock(UnlockId.SponsorShopIntroDone, UnlockState.UnlockedNew);
            }
            
            MessageHub.Publish(new BuySponsorMsg.Success(this));

            // HardCurrency maps to REAL_MONEY priced at the sponsor's hard cost. Any other
            // currency maps to IN_GAME priced at its soft cost, converted to double.
            AdFresca.Purchase.Type purchaseType = UsedCurrency == CurrencyId.HardCurrency ? AdFresca.Purchase.Type.REAL_MONEY : AdFresca.Purchase.Type.IN_GAME;
            double amount = UsedCurrency == CurrencyId.HardCurrency ? System.Convert.ToDouble(PurchasedSponsor.Cost.HardCurrency) : System.Convert.ToDouble(PurchasedSponsor.Cost.SoftCurrency);

            // The sponsor id is passed for both identifier arguments.
            Nudge.LogPurchase(purchaseType, PurchasedSponsor.Id, PurchasedSponsor.Id, amount);
        }

        private CarConfigValues GetCarFromResponse(LogEventResponse response)
        {
            GSData car = response.ScriptData.GetGSData("Car");
            if (car == null)
            {
                return null;
            }
            string carJson = car.JSON;
            return JsonUtils.ToObject<CarConfigValues>(carJson);
        }

        /// <summary>
        /// Each GSData entry of "PowerItems" is serialized back to JSON and deserialized in order.
        /// A missing list is logged and returned as an empty list.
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

        private Currency GetCurrencyFromresponse(LogEventResponse response)
        {
            string currencyJson = response.ScriptData.GetGSData("Currency").JSON;
            return JsonUtils.ToObject<Currency>(currencyJson);
        }

        public static void _ForceAoT()
        {
            CommandDispatcher dispatcher = null;
            dispatcher.RegisterCommand<BuySponsorMsg>();
            CommandFactory factory = null;
            factory.Create<BuySponsorMsg>();
        }

        /// <summary>
        /// Registers this command's message type with the dispatcher it is given.
        /// </summary>
        public static void RegisterWithDispatcher(ICommandDispatcher dispatcher)
        {
            dispatcher.RegisterCommand<BuySponsorMsg>();
        }
    }
}
