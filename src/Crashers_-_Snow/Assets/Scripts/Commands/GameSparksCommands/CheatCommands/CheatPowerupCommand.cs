/*
 * Sends the requested power-ups as JSON in a CheatPowerup log event. On success it rebuilds the
 * account's power-ups from the PowerItems list the server returns. GetPowerItemsFromResponse
 * deserializes each GSData entry into a PowerItem. The resulting list goes to
 * UserAccount.SetupPowerUpsAndSponsors, followed by TriggerChangeMessage and then Success, in that
 * order.
 */
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using Happy.Messages;
using System.Collections.Generic;
using GameSparks.Core;
using UnityEngine;
using Happy.Utils;

namespace Crashers
{
    public class CheatPowerupCommand : GameSparksEventCommand<CheatPowerupMsg>
    {
        private const string LOG_TAG = "CheatPowerupCommand";
        private const string EVENT_CODE = "CheatPowerup";
        private IHappyMessengerHub MessageHub;
        private UserAccount UserAccount;

        public CheatPowerupCommand(IHappyMessengerHub messageHub, UserAccount userAccount) : base(LOG_TAG, EVENT_CODE)
        {
            UserAccount = userAccount;
            MessageHub = messageHub;
        }

        protected override void PrepareRequest(LogEventRequest request, CheatPowerupMsg message)
        {
            // The whole Powerups value is serialized into one JSON string attribute.
            request.SetEventAttribute("Powerup", JsonUtils.ToJson(message.Powerups));
        }

        protected override void HandleErrorResponse(LogEventResponse response)
        {
            MessageHub.Publish<CheatPowerupMsg.Failure>(new CheatPowerupMsg.Failure(this));
        }

        protected override void HandleSuccessResponse(LogEventResponse response)
        {
            List<PowerItem> returnedPowerItems = GetPowerItemsFromResponse(response);
            // Runs even when the list is empty, so a null PowerItems list still leads to an
            // account setup with no items, a change message and Success.
            UserAccount.SetupPowerUpsAndSponsors(returnedPowerItems);
            UserAccount.TriggerChangeMessage();

            MessageHub.Publish<CheatPowerupMsg.Success>(new CheatPowerupMsg.Success(this));
        }

        private List<PowerItem> GetPowerItemsFromResponse(LogEventResponse response)
        {
            List<GSData> rawPowerItems = response.ScriptData.GetGSDataList("PowerItems");
            List<PowerItem> powerItemData = new List<PowerItem>();

            // A null list is logged as an error and turned into an empty list rather than
            // throwing, so the success path continues.
            if (rawPowerItems == null)
            {
                Debug.LogError("Got null when trying to receive Power Items from the Darkweb Special Offer event.");
                return powerItemData;
            }

            // Each entry is round-tripped through its JSON text and appended in response order.
            // For example, three entries give a three-item list in the same order.
            foreach (GSData rawPowerData in rawPowerItems)
            {
                string rawPowerItemData = rawPowerData.JSON;
                PowerItem returnedPowerItem = JsonUtils.ToObject<PowerItem>(rawPowerItemData);
                powerItemData.Add(returnedPowerItem);
            }

            return powerItemData;
        }

        public static void _ForceAoT()
        {
            CommandDispatcher commandDispatcher = null;
            commandDispatcher.RegisterCommand<CheatPowerupMsg>();
            CommandFactory commandFactory = null;
            commandFactory.Create<CheatPowerupMsg>();
        }

        public static void RegisterWithDispatcher(ICommandDispatcher dispatcher)
        {
            dispatcher.RegisterCommand<CheatPowerupMsg>();
        }
    }
}
