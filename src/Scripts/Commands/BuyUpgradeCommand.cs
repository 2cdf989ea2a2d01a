/*
 * Buys a car upgrade through a durable server event while a loading popup is shown. PrepareRequest
 * sends car id, slot, currency and session id, opens the popup, and stores the upgrade and
 * currency for later. On success, server data is applied in a fixed order: car, health data,
 * materials, then balance. It then publishes a currency-change message and Success, closes the
 * popup, and logs the purchase to Nudge. On failure the popup is closed if a close action is set,
 * a Failure message is published, and a "SESSION EXPIRED" error ends the session.
 */
using System;
using System.Collections.Generic;
using Happy.Messages;
using Happy.Utils;
using GameSparks.Api.Requests;
using UnityEngine;
using GameSparks.Api.Responses;
using GameSparks.Core;
using Crashers.Telemetry;

namespace Crashers
{
    public class BuyUpgradeCommand : GameSparksEventCommand<BuyUpgradeMsg>
    {
        private const string LOG_TAG = "BuyUpgradeCommand";
        private const string EVENT_CODE = "BuyUpgrade";
        /// <summary>
        /// Passed to ShowLoadingPopup when the request is prepared.
        /// </summary>
        private const string LOCA_ID = "Loading_Purchase_Upgrade";

        private UserAccount UserAccount;
        private IHappyMessengerHub MessengerHub;
        private PopupSystemUtils PopupUtils;
        private INudge Nudge;

        /// <summary>
        /// UsedCurrency and PurchasedUpgrade are set in PrepareRequest and read only at the end of
        /// the success handler, for the purchase log.
        /// </summary>
        private CurrencyId UsedCurrency;
        private CarUpgrade PurchasedUpgrade;

        public BuyUpgradeCommand(UserAccount userAccount, IHappyMessengerHub messengerHub, PopupSystemUtils popupUtils, INudge nudge) :
            base(LOG_TAG, EVENT_CODE)
        {
            this.UserAccount = userAccount;
            MessengerHub = messengerHub;
            PopupUtils = popupUtils;
            Nudge = nudge;
        }

        protected override void PrepareRequest(LogEventRequest request, BuyUpgradeMsg message)
        {
            request.SetEventAttribute("CarId", message.CarUpgrade.CarId);
            // The slot is sent in its string form, next to the car id it belongs to.
            request.SetEventAttribute("Slot", message.CarUpgrade.Slot.ToString());
            request.SetEventAttribute("CurrencyId", message.CurrencyId.ToString());
            request.SetEventAttribute("SessionId", UserAccount.SessionId);
            // Marks the request as durable in the GameSparks request API, so the SDK keeps it for
            // resending rather than dropping it when it cannot be sent at once.
            request.SetDurable(true);

            // The popup opened here is closed by the handlers: always on failure if a close action
            // is set, and on success after Success is published.
            PopupUtils.ShowLoadingPopup(LOCA_ID);

            PurchasedUpgrade = message.CarUpgrade;
            UsedCurrency = message.CurrencyId;
        }

        protected override void HandleErrorResponse(LogEventResponse response)
        {
            // CloseLoadingPopup is a delegate here and is called only when it is set.
            if (PopupUtils.CloseLoadingPopup != null)
            {
                PopupUtils.CloseLoadingPopup();
            }

            // A Failure message is published in both branches. Only when Errors is present can the
            // locaId be read for the expired-session check.
            if (response.Errors == null)
            {
                MessengerHub.Publish(new BuyUpgradeMsg.Failure(this));
                Debug.LogError("HandleErrorResponse has no error in it - but the buy upgrade failed anyway. " + response);
            }
            else
            {
                MessengerHub.Publish(new BuyUpgradeMsg.Failure(this));

                if (response.Errors.GetString("locaId") == "SESSION EXPIRED")
                {
                    SessionEnder.EndSession();
                }
            }
        }

        protected override void HandleSuccessResponse(LogEventResponse response)
        {
            // Each block below logs and returns early when its part is missing. Updates made by
            // earlier blocks stay applied, and the later steps (Success message, popup close,
            // purchase log) do not run.
            CarConfigValues carData = GetCarFromResponse(response);
            if (carData == null)
            {
                Debug.LogError("BuyUpgrade - HandleSuccessResponse: car is null. Response: " + response);
                return;
            }
            
            // Adds or replaces the owned car under its CarId, then notifies current-car listeners
            // before health and materials change.
            UserAccount.OwnedCars[carData.CarId] = carData;
            UserAccount.TriggerCurrentCarUpdate();

       
            // GetHealthDataFromResponse falls back to the account's current data. So this branch
            // is reached only when that fallback or the parsed result is null.
            PlayerHealthData newHealthData = GetHealthDataFromResponse(response);
            if (newHealthData == null)
            {
                Debug.LogError("BuyUpgrade - HandleSuccessResponse: health_data is null. Response: " + response);
                return;
            }
            UserAccount.UpdatePlayerHealthData(newHealthData);

          
            Dictionary<string, MaterialData> newMaterials = GetMaterialsFromResponse(response);
            if (newMaterials == null)
            {
                Debug.LogError("BuyUpgrade - HandleSuccessResponse: materials is null. Response: " + response);
                return;
            }
            // The whole materials dictionary is replaced by the server's version, not merged.
            UserAccount.Materials = newMaterials;


            // Snapshot taken before the server balance replaces the account's. Example: 40 hard
            // before and 35 after gives a hard difference of -5.
            Currency oldBalance = new Currency(UserAccount.Currency.SoftCurrency, UserAccount.Currency.HardCurrency);
            Currency serverBalance = GetCurrencyFromResponse(response);
            if (serverBalance == null)
            {
                Debug.LogError("BuyUpgrade - HandleSuccessResponse: currency is null. Response: " + response);
                return;
            }
            UserAccount.Currency = serverBalance;
            Currency diffBalance = new Currency(UserAccount.Currency.SoftCurrency - oldBalance.SoftCurrency, UserAccount.Currency.HardCurrency - oldBalance.HardCurrency);
            MessengerHub.Publish(new PlayerCurrencyChangedMsg(this, oldBalance, diffBalance, true));

            MessengerHub.Publish(new BuyUpgradeMsg.Success(this));

            // Called after Success is published.
            PopupUtils.CloseLoadingPopup();

            if (PurchasedUpgrade == null)
            {
                Debug.LogError("BuyUpgrade - HandleSuccessResponse: PurchasedUpgrade is null. Response: " + response);
                return;
            }
            if(Nudge == null)
            {
                Debug.LogError("BuyUpgrade - HandleSuccessResponse: Nudge is null. Response: " + response);
                return;
            }
            // HardCurrency logs REAL_MONEY with the upgrade's hard cost. Any other currency logs
            // IN_GAME with its soft cost.
            AdFresca.Purchase.Type purchaseType = UsedCurrency == CurrencyId.HardCurrency ? AdFresca.Purchase.Type.REAL_MONEY : AdFresca.Purchase.Type.IN_GAME;
            double amount = UsedCurrency == CurrencyId.HardCurrency ? System.Convert.ToDouble(PurchasedUpgrade.Cost.HardCurrency) : System.Convert.ToDouble(PurchasedUpgrade.Cost.SoftCurrency);

            // The upgrade id is passed for both identifier arguments.
            Nudge.LogPurchase(purchaseType, PurchasedUpgrade.UpgradeId, PurchasedUpgrade.UpgradeId, amount);
        }

        /// <summary>
        /// Returns the account's existing health data when the reply has no "PlayerHealthData"
        /// object; otherwise it deserializes the object's JSON.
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

        private CarConfigValues GetCarFromResponse(LogEventResponse response)
        {
            string carJson = response.ScriptData.GetObject("Car").JSON;
            return JsonUtils.ToObject<CarConfigValues>(carJson);
        }

        private Currency GetCurrencyFromResponse(LogEventResponse reponse)
        {
            string currencyJson = reponse.ScriptData.GetObject("Currency").JSON;
            return JsonUtils.ToObject<Currency>(currencyJson);
        }

        /// <summary>
        /// Materials arrive as a map from material key to integer amount. UserAccount converts that
        /// raw map into MaterialData entries.
        /// </summary>
        private Dictionary<string, MaterialData> GetMaterialsFromResponse(LogEventResponse response)
        {
            string materialsJson = response.ScriptData.GetGSData("Materials").JSON;
            Dictionary<string, int> recievedMaterials = JsonUtils.ToObject<Dictionary<string, int>>(materialsJson);
            return UserAccount.ConvertRawMaterialsToMaterialData(recievedMaterials);
        }

        public static void _ForceAoT()
        {
            CommandDispatcher dispatcher = null;
            dispatcher.RegisterCommand<BuyUpgradeMsg>();
            CommandFactory factory = null;
            factory.Create<BuyUpgradeMsg>();
        }

        /// <summary>
        /// Registers this command's message type with the dispatcher it is given.
        /// </summary>
        public static void RegisterWithDispatcher(ICommandDispatcher dispatcher)
        {
            dispatcher.RegisterCommand<BuyUpgradeMsg>();
        }
    }
}
