/*
 * Sends a set of materials as JSON in a CheatMaterial log event, then replaces the local account's
 * materials with the set the server returns. On success the Material object is read from script
 * data as a name-to-count dictionary. UserAccount converts it into MaterialData entries, which are
 * assigned to UserAccount.Materials and announced through TriggerChangeMessage before Success is
 * published.
 */
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using Happy.Messages;
using Happy.Utils;
using System.Collections.Generic;

namespace Crashers
{
    public class CheatMaterialCommand : GameSparksEventCommand<CheatMaterialMsg>
    {
        private const string LOG_TAG = "CheatMaterialCommand";
        private const string EVENT_CODE = "CheatMaterial";
        private IHappyMessengerHub MessageHub;
        private UserAccount UserAccount;

        public CheatMaterialCommand(IHappyMessengerHub messageHub, UserAccount userAccount) : base(LOG_TAG, EVENT_CODE)
        {
            UserAccount = userAccount;
            MessageHub = messageHub;
        }

        protected override void PrepareRequest(LogEventRequest request, CheatMaterialMsg message)
        {
            // The whole Materials value becomes one JSON string attribute.
            request.SetEventAttribute("Material", JsonUtils.ToJson(message.Materials));
        }

        protected override void HandleErrorResponse(LogEventResponse response)
        {
            MessageHub.Publish<CheatMaterialMsg.Failure>(new CheatMaterialMsg.Failure(this));
        }

        protected override void HandleSuccessResponse(LogEventResponse response)
        {
            Dictionary<string, MaterialData> returnedMaterial = GetMaterialsFromResponse(response);
            // The assignment replaces the dictionary wholesale, so materials absent from the
            // response are dropped locally rather than kept.
            UserAccount.Materials = returnedMaterial;
            UserAccount.TriggerChangeMessage();

            MessageHub.Publish<CheatMaterialMsg.Success>(new CheatMaterialMsg.Success(this));
        }

        private Dictionary<string, MaterialData> GetMaterialsFromResponse(LogEventResponse response)
        {
            string rawMaterialData = response.ScriptData.GetObject("Material").JSON;
            // The response side is typed as string keys with int counts, a different shape from
            // the MaterialData values the account stores, hence the conversion call.
            Dictionary<string, int> rawMaterials = JsonUtils.ToObject<Dictionary<string, int>>(rawMaterialData);
            return UserAccount.ConvertRawMaterialsToMaterialData(rawMaterials);
        }

        public static void _ForceAoT()
        {
            CommandDispatcher commandDispatcher = null;
            commandDispatcher.RegisterCommand<CheatMaterialMsg>();
            CommandFactory commandFactory = null;
            commandFactory.Create<CheatMaterialMsg>();
        }

        public static void RegisterWithDispatcher(ICommandDispatcher dispatcher)
        {
            dispatcher.RegisterCommand<CheatMaterialMsg>();
        }
    }
}
