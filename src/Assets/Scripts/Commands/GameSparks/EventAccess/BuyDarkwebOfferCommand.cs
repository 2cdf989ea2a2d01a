/*
 * Sends the BuyDarkwebOffer event with the car id, the offer id and the session id. On an error it
 * publishes a failure carrying the server's locaId, and ends the session when that locaId is
 * "SESSION EXPIRED". On success it replaces the account's power-ups and sponsors, materials and
 * currency from the response's ScriptData, then publishes a currency change followed by success.
 * Nothing is stored between request and response, so the handlers depend only on the response.
 */
using System.Collections.Generic;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;
using Crashers;
using Happy.Messages;

namespace Crashers
{
    public class BuyDarkwebOfferCommand : GameSparksEventCommand<BuyDarkwebOfferMsg>
    {
        private const string LOG_TAG = "BuyDarkwebOfferCommand";
        private const string EventCode = "BuyDarkwebOffer";
        /// <summary>
        /// Constant, so every failure message reports soft currency.
        /// </summary>
        private const CurrencyId UsedCurrency = CurrencyId.SoftCurrency;

        private IHappyMessengerHub MessageHub;
        private UserAccount UserAccount;
        private PowerUpInfo PurchasedPowerUp;
        
        public BuyDarkwebOfferCommand(IHappyMessengerHub messageHub, UserAccount userAccount, PopupSystemUtils errorHandling) 
            : base (LOG_TAG, EventCode)
        {
            MessageHub = messageHub;
            UserAccount = userAccount;
        }

        protected override void PrepareRequest(GameSparks.Api.Requests.LogEventRequest request, BuyDarkwebOfferMsg message)
        {
            request.SetEventAttribute("CarId", message.CarConfig.CarId);
            request.SetEventAttribute("OfferId", message.OfferId);
            request.SetEventAttribute("SessionId", UserAccount.SessionId);
        }


        protected override void HandleErrorResponse(GameSparks.Api.Responses.LogEventResponse response)
        {
            BuyDarkwebOfferMsg.Failure failMsg = new BuyDarkwebOfferMsg.Failure(this, UsedCurrency);
            // The server's locaId is copied into the failure message's error field.
            failMsg.error = response.Errors.GetString("locaId");
            MessageHub.Publish(failMsg);

            if (response.Errors.GetString("locaId") == "SESSION EXPIRED")
            {
                SessionEnder.EndSession();
            }
        }

        protected override void HandleSuccessResponse(GameSparks.Api.Responses.LogEventResponse response)
        {
            List<PowerItem> purchaseItems = GetPowerItemsFromResponse(response);
            // The whole parsed list goes to UserAccount, which sets up both power-ups and sponsors
            // from it.
            UserAccount.SetupPowerUpsAndSponsors(purchaseItems);

            UserAccount.Materials = GetMaterialsFromResponse(response);

            Currency currency = GetCurrencyFromResponse(response);

            // The balance is copied before it is overwritten, so the published change is new minus
            // old for each currency.
            Currency oldCurrency = new Currency(UserAccount.Currency.SoftCurrency, UserAccount.Currency.HardCurrency);
            UserAccount.Currency = currency;

            Currency currencyChange = new Currency(
                UserAccount.Currency.SoftCurrency - oldCurrency.SoftCurrency,
                UserAccount.Currency.HardCurrency - oldCurrency.HardCurrency);

            MessageHub.Publish(new PlayerCurrencyChangedMsg(this, oldCurrency, currencyChange, wasPurchased: true));
            MessageHub.Publish(new BuyDarkwebOfferMsg.Success(this));
        }
        
        /// <summary>
        /// Returns an empty list rather than null when PowerItems is missing, so the caller always
        /// receives a list. Each entry is deserialized from its own JSON.
        /// </summary>
        List<PowerItem> GetPowerItemsFromResponse(LogEventResponse response)
        {
            List<GSData> gsDataList = response.ScriptData.GetGSDataList("PowerItems");
            List<PowerItem> result = new List<PowerItem>();

            if (gsDataList == null)
            {
                UnityEngine.Debug.LogError("Got null when trying to receive Power Items from the Darkweb Special Offer event.");
                return result;
            }

            foreach (GSData gsData in gsDataList)
            {
                string json = gsData.JSON;
                result.Add(Happy.Utils.JsonUtils.ToObject<PowerItem>(json));
            }

            return result;
        }
        
        Dictionary<string, MaterialData> GetMaterialsFromResponse(LogEventResponse response)
        {
            // Materials arrive as a map of key to count, and UserAccount converts that map into
            // MaterialData entries.
            string json = response.ScriptData.GetGSData("Materials").JSON;
            Dictionary<string, int> materialMap = Happy.Utils.JsonUtils.ToObject<Dictionary<string, int>>(json);
            return UserAccount.ConvertRawMaterialsToMaterialData(materialMap);
        }

        CarConfigValues GetCarFromResponse(LogEventResponse response)
        {
            string json = response.ScriptData.GetGSData("Car").JSON;
            CarConfigValues carValues = Happy.Utils.JsonUtils.ToObject<CarConfigValues>(json);
            return carValues;
        }

        Currency GetCurrencyFromResponse(LogEventResponse response)
        {
            string json = response.ScriptData.GetGSData("Currency").JSON;
            return Happy.Utils.JsonUtils.ToObject<Currency>(json);
        }

        public static void _ForceAoT()
        {
            CommandDispatcher o = null;
            o.RegisterCommand<BuyDarkwebOfferMsg>();

            CommandFactory cf = null;
            cf.Create<BuyDarkwebOfferMsg>();
        }


        /// <summary>
        /// Registers BuyDarkwebOfferMsg with the given dispatcher.
        /// </summary>
        public static void RegisterWithDispatcher(ICommandDispatcher dispatcher)
        {
            dispatcher.RegisterCommand<BuyDarkwebOfferMsg>();
        }
    }
}
