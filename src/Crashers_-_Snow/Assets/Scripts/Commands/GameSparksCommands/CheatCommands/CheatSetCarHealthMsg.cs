/*
 * Sends a CheatSetCarHealth log event for one car id and, on success, feeds the returned player
 * health data into the account. GetHealthDataFromResponse deserializes PlayerHealthData from
 * script data, or returns the account's current data when that entry is missing.
 * HandleSuccessResponse passes the result to UpdatePlayerHealthData, then triggers the change
 * message and publishes Success.
 */
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using Happy.Messages;
using UnityEngine;
using Happy.Utils;
using GameSparks.Core;

namespace Crashers
{
    public class CheatSetCarHealthCommand : GameSparksEventCommand<CheatSetCarHealthMsg>
    {
        private const string LOG_TAG = "CheatCarHealthCommand";
        private const string EVENT_CODE = "CheatSetCarHealth";
        private IHappyMessengerHub MessengerHub;
        private UserAccount UserAccount;

        public CheatSetCarHealthCommand(IHappyMessengerHub hub, UserAccount account) : base(LOG_TAG, EVENT_CODE)
        {
            MessengerHub = hub;
            UserAccount = account;
        }

        protected override void PrepareRequest(LogEventRequest request, CheatSetCarHealthMsg message)
        {
            // Only the car id is sent with the event.
            request.SetEventAttribute("CarId", message.CarId);
        }

        protected override void HandleErrorResponse(LogEventResponse response)
        {
            MessengerHub.Publish(new CheatSetCarHealthMsg.Failure(this));
        }

        protected override void HandleSuccessResponse(LogEventResponse response)
        {
            // When the response has no health data, the account's own current data is passed back
            // in, so the update call still runs and the change message still fires.
            UserAccount.UpdatePlayerHealthData(GetHealthDataFromResponse(response));
            UserAccount.TriggerChangeMessage();

            MessengerHub.Publish(new CheatSetCarHealthMsg.Success(this));
        }

        private PlayerHealthData GetHealthDataFromResponse(LogEventResponse response)
        {
            GSData carHealthData = response.ScriptData.GetGSData("PlayerHealthData");

            if (carHealthData == null)
            {
                // This fallback keeps HandleSuccessResponse on one path instead of branching on a
                // missing entry.
                return UserAccount.PlayerHealthData;
            }

            string rawData = carHealthData.JSON;
            PlayerHealthData data = JsonUtils.ToObject<PlayerHealthData>(rawData);
            return data;
        }

        public static void _ForceAoT()
        {
            CommandDispatcher commandDispatcher = null;
            commandDispatcher.RegisterCommand<CheatSetCarHealthMsg>();
            CommandFactory commandFactory = null;
            commandFactory.Create<CheatSetCarHealthMsg>();
        }

        public static void RegisterWithDispatcher(ICommandDispatcher dispatcher)
        {
            // Registers CheatSetCarHealthMsg with the supplied dispatcher.
            dispatcher.RegisterCommand<CheatSetCarHealthMsg>();
        }
    }
}
