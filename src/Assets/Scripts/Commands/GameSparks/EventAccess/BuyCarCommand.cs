/*
 * Sends the BuyCar event to GameSparks with the car id, the currency, a confirmation flag and the
 * session id, and shows a loading popup. On an error it closes the popup, publishes a failure
 * carrying the server's locaId, and ends the session when that locaId is "SESSION EXPIRED". On
 * success it parses car, unlocks, selected cars, owned cars, zones and currency from the
 * response's ScriptData and writes them into UserAccount. It then publishes a currency change and
 * success, closes the popup, and logs the purchase to Nudge telemetry. PrepareRequest stores the
 * currency and car id in fields the handlers read later, so it must run first for the same
 * purchase.
 */
using System.Collections.Generic;
using GameSparks.Api.Responses;
using GameSparks.Api.Requests;
using UnityEngine;
using Happy.Messages;

namespace Crashers.Commands
{
    public class BuyCarCommand : GameSparksEventCommand<BuyCarMsg>
    {
        private const string LOG_TAG = "BuyCarCommand";
        private const string EVENT_CODE = "BuyCar";
        private const string LOCA_ID = "Loading_Purchase_Car";

        private IHappyMessengerHub MessengerHub;
        private UserAccount UserAccount;
        private PopupSystemUtils PopupUtils;
        private IBalanceDataProvider BalanceDataProvider;
        private Telemetry.INudge Nudge;

        /// <summary>
        /// Captured in PrepareRequest and read by both response handlers and the telemetry call.
        /// </summary>
        private CurrencyId UsedCurrency;
        private string CarId;


        public BuyCarCommand(IHappyMessengerHub messengerHub, UserAccount userAccount, PopupSystemUtils popupUtils, Telemetry.INudge nudge, IBalanceDataProvider bdp) 
            : base(LOG_TAG, EVENT_CODE)
        {
            MessengerHub = messengerHub;
            UserAccount = userAccount;
            PopupUtils = popupUtils;
            Nudge = nudge;
            BalanceDataProvider = bdp;
        }

        protected override void PrepareRequest(LogEventRequest request, BuyCarMsg message)
        {
            UsedCurrency = message.CurrencyId;
            CarId = message.CarId;

            request.SetEventAttribute("CarId", message.CarId);
            request.SetEventAttribute("CurrencyId", message.CurrencyId.ToString());
            // The confirmation is sent as the integer 1 or 0.
            request.SetEventAttribute("ConfirmedPurchase", message.IsPurchaseConfirmed ? 1 : 0);
            request.SetEventAttribute("SessionId", UserAccount.SessionId);

            // This popup is closed in HandleErrorResponse and near the end of
            // HandleSuccessResponse.
            PopupUtils.ShowLoadingPopup(LOCA_ID);
        }

        protected override void HandleErrorResponse(LogEventResponse response)
        {
            // CloseLoadingPopup is a delegate field, so it is checked for null before it is
            // invoked.
            if (PopupUtils.CloseLoadingPopup != null)
            {
                PopupUtils.CloseLoadingPopup();
            }

            // locaId is empty when the response has no Errors, and the failure message carries it
            // either way.
            string locaId = response.Errors != null ? response.Errors.GetString("locaId") : string.Empty;

            MessengerHub.Publish(new BuyCarMsg.Failure(this, UsedCurrency, CarId, locaId));

            if (response.Errors == null)
            {
                Debug.LogError("HandleErrorResponse has no error in it - but the buy upgrade failed anyway. " + response.ToString());
            }
            else if (response.Errors.GetString("locaId") == "SESSION EXPIRED")
            {
                SessionEnder.EndSession();
            }
        }


        protected override void HandleSuccessResponse(LogEventResponse response)
        {
            // Each parse is checked for null, and the handler logs and returns at the first
            // missing part. Assignments already made to UserAccount stay in place. For example, a
            // null zones result leaves OwnedCars updated while unlocks, selected cars and currency
            // keep their old values.
            CarConfigValues car = GetCarFromResponse(response);
            if (car == null)
            {
                Debug.LogError("BuyCar - HandleSuccessResponse: car is null. Response: " + response.ToString());
                return;
            }

            List<UnlockId> unlocks = GetUnlocksFromResponse(response);
            if (unlocks == null)
            {
                Debug.LogError("BuyCar - HandleSuccessResponse: unlocks is null. Response: " + response.ToString());
                return;
            }

            Dictionary<WeightClass, string> selectedCars = GetSelectedCarsFromResponse(response);
            if (selectedCars == null)
            {
                Debug.LogError("BuyCar - HandleSuccessResponse: selectedCars is null. Response: " + response.ToString());
                return;
            }

            Dictionary<string, CarConfigValues> ownedCars = GetOwnedCarsFromResponse(response);
            if (ownedCars == null)
            {
                Debug.LogError("BuyCar - HandleSuccessResponse: ownedCars is null. Response: " + response.ToString());
                return;
            }

            UserAccount.OwnedCars = ownedCars;

            Dictionary<string, ZoneInfo> zones = GetZonesFromResponse(response);
            if (zones == null)
            {
                Debug.LogError("BuyCar - HandleSuccessResponse: zones is null. Response: " + response.ToString());
                return;
            }

            UserAccount.Zones = zones;

            UserAccount.SetUnlocks(unlocks);
            UserAccount.SelectedCars = selectedCars;

            // Looks up the purchased car's config through UserAccount, then selects its weight
            // class.
            CarConfig config = UserAccount.GetCarConfig(car.CarId);
            if (config == null)
            {
                Debug.LogError("BuyCar - HandleSuccessResponse: car_config is null. Response: " + response.ToString());
                return;
            }

            UserAccount.SetWeightClass(config.WeightClass);

            // A copy is taken before the currency is overwritten, so the change can be computed.
            // For example, an old soft balance of 1000 and a new one of 600 give a change of -400.
            Currency oldCurrency = new Currency(UserAccount.Currency.SoftCurrency, UserAccount.Currency.HardCurrency);

            Currency newCurrency = GetCurrencyFromResponse(response);
            if (newCurrency == null)
            {
                Debug.LogError("BuyCar - HandleSuccessResponse: currency is null. Response: " + response.ToString());
                return;
            }

            UserAccount.Currency = newCurrency;

            Currency currencyChange = new Currency(
                UserAccount.Currency.SoftCurrency - oldCurrency.SoftCurrency,
                UserAccount.Currency.HardCurrency - oldCurrency.HardCurrency);

            MessengerHub.Publish(new PlayerCurrencyChangedMsg(this, oldCurrency, currencyChange, wasPurchased: true));
            MessengerHub.Publish(new BuyCarMsg.Success(this, config));
            
            // The early returns above reach neither this close nor the success messages.
            if (PopupUtils.CloseLoadingPopup != null)
            {
                PopupUtils.CloseLoadingPopup();
            }

            CarBaseValues bv = BalanceDataProvider.CarBaseValues[car.CarId];
            if (bv == null)
            {
                Debug.LogError("BuyCar - HandleSuccessResponse: car_base_value is null. Response: " + response.ToString());
                return;
            }

            if (bv.Cost == null)
            {
                Debug.LogError("BuyCar - HandleSuccessResponse: car_base_value.Cost is null. Response: " + response.ToString());
                return;
            }

            if (Nudge == null)
            {
                Debug.LogError("BuyCar - HandleSuccessResponse: Nudge is null. Response: " + response.ToString());
                return;
            }

            // The purchase type follows the currency stored in PrepareRequest.
            AdFresca.Purchase.Type purchaseType = (UsedCurrency == CurrencyId.HardCurrency) ? AdFresca.Purchase.Type.Hard : AdFresca.Purchase.Type.Soft;
            Price price = BalanceDataProvider.CarBaseValues[car.CarId].Cost.GetPriceForPaymentMethod(UsedCurrency);
            // Uses the soft amount when it is nonzero, otherwise the hard amount. A price with
            // soft 0 and hard 50 logs 50.
            double cost = System.Convert.ToDouble(price.SoftCurrency != 0 ? price.SoftCurrency : price.HardCurrency);
            // The car id is passed for both of the two id arguments.
            Nudge.LogPurchase(purchaseType, car.CarId, car.CarId, cost);
        }
        

        /// <summary>
        /// Each getter reads one named object from ScriptData and deserializes its JSON into the
        /// target type.
        /// </summary>
        Dictionary<string, ZoneInfo> GetZonesFromResponse(LogEventResponse response)
        {
            string json = response.ScriptData.GetObject("ZoneData").JSON;
            return Happy.Utils.JsonUtils.ToObject<Dictionary<string, ZoneInfo>>(json);
        }

        Dictionary<string, CarConfigValues> GetOwnedCarsFromResponse(LogEventResponse response)
        {
            string json = response.ScriptData.GetObject("OwnedCars").JSON;
            return Happy.Utils.JsonUtils.ToObject<Dictionary<string, CarConfigValues>>(json);
        }

        Dictionary<WeightClass, string> GetSelectedCarsFromResponse(LogEventResponse response)
        {
            string json = response.ScriptData.GetObject("SelectedCars").JSON;
            return Happy.Utils.JsonUtils.ToObject<Dictionary<WeightClass, string>>(json);
        }

        CarConfigValues GetCarFromResponse(LogEventResponse response)
        {
            string json = response.ScriptData.GetObject("Car").JSON;
            return Happy.Utils.JsonUtils.ToObject<CarConfigValues>(json);
        }

        Currency GetCurrencyFromResponse(LogEventResponse response)
        {
            string json = response.ScriptData.GetObject("Currency").JSON;
            return Happy.Utils.JsonUtils.ToObject<Currency>(json);
        }

        /// <summary>
        /// Each string is parsed by name into UnlockId. Enum.Parse throws on a name the enum does
        /// not define.
        /// </summary>
        List<UnlockId> GetUnlocksFromResponse(LogEventResponse response)
        {
            return response.ScriptData.GetStringList("Unlocks")
                                          .ConvertAll(s => (UnlockId)System.Enum.Parse(typeof(UnlockId), s));
        }


        public static void _ForceAoT()
        {
            CommandDispatcher o = null;
            o.RegisterCommand<BuyCarMsg>();

            CommandFactory cf = null;
            cf.Create<BuyCarMsg>();
        }

        
        /// <summary>
        /// Registers this command's message type, BuyCarMsg, with the given dispatcher.
        /// </summary>
        public static void RegisterWithDispatcher(ICommandDispatcher dispatcher)
        {
            dispatcher.RegisterCommand<BuyCarMsg>();
        }
    }
}
