/*
 * Sends the BuyHealthOverdrive event with the car's weight class and the session id. On success it
 * updates the player's health data and currency from the response, triggers the account's change
 * message and publishes success. On an error it publishes a failure and ends the session when the
 * locaId is "SESSION EXPIRED".
 */
using UnityEngine;
using GameSparks.Api.Responses;
using GameSparks.Api.Requests;
using Crashers;
using Happy.Messages;

namespace Crashers
{
    class BuyHPOverdriveCommand : GameSparksEventCommand<BuyHPOverdriveMsg>
    {
        private const string LOG_TAG = "BuyHPOverdriveCommand";
        private const string EventCode = "BuyHealthOverdrive";

        private IHappyMessengerHub MessengerHub;
        private UserAccount UserAccount;

        public BuyHPOverdriveCommand(IHappyMessengerHub messengerHub, UserAccount userAccount) : base(LOG_TAG, EventCode)
        {
            MessengerHub = messengerHub;
            UserAccount = userAccount;
        }

        protected override void PrepareRequest(LogEventRequest request, BuyHPOverdriveMsg message)
        {
            // The weight class is sent as its enum name.
            request.SetEventAttribute("WeightClass", message.Car.WeightClass.ToString());
            request.SetEventAttribute("SessionId", UserAccount.SessionId);
        }

        protected override void HandleErrorResponse(LogEventResponse response)
        {
            MessengerHub.Publish(new BuyHPOverdriveMsg.Failure(this));

            if (response.Errors.GetString("locaId") == "SESSION EXPIRED")
            {
                SessionEnder.EndSession();
            }
        }

        protected override void HandleSuccessResponse(LogEventResponse response)
        {
            UserAccount.UpdatePlayerHealthData(GetHealthDataFromResponse(response));

            // The currency is replaced directly and no PlayerCurrencyChangedMsg is published here.
            // TriggerChangeMessage follows instead.
            UserAccount.Currency = GetCurrencyFromResponse(response);

            UserAccount.TriggerChangeMessage();

            MessengerHub.Publish(new BuyHPOverdriveMsg.Success(this));
        }

        /// <summary>
        /// When PlayerHealthData is missing, this returns the account's current data, so the update
        /// leaves health unchanged.
        /// </summary>
        PlayerHealthData GetHealthDataFromResponse(LogEventResponse response)
        {
            var data = response.ScriptData.GetGSData("PlayerHealthData");
            if (data == null)
            {
                return UserAccount.PlayerHealthData;
            }

            string json = data.JSON;
            PlayerHealthData phData = Happy.Utils.JsonUtils.ToObject<PlayerHealthData>(json);
            return phData;
        }

        Currency GetCurrencyFromResponse(LogEventResponse response)
        {
            string json = response.ScriptData.GetObject("Currency").JSON;
            return Happy.Utils.JsonUtils.ToObject<Currency>(json);
        }

        CarConfigValues GetCarFromResponse(LogEventResponse response)
        {
            string json = response.ScriptData.GetObject("Car").JSON;
            return Happy.Utils.JsonUtils.ToObject<CarConfigValues>(json);
        }



        public static void _ForceAoT()
        {
            CommandDispatcher o = null;
            o.RegisterCommand<BuyHPOverdriveMsg>();

            CommandFactory cf = null;
            cf.Create<BuyHPOverdriveMsg>();
        }


        /// <summary>
        /// Registers BuyHPOverdriveMsg with the given dispatcher.
        /// </summary>
        public static void RegisterWithDispatcher(ICommandDispatcher dispatcher)
        {
            dispatcher.RegisterCommand<BuyHPOverdriveMsg>();
        }
    }
}
