/*
 * Collects the daily-quest crate reward through a GameSparks event that sends no attributes. On
 * success the Reward object is deserialized, its raw materials are converted into MaterialData
 * through UserAccount, and the result is published in a Success message. An error publishes a
 * Failure.
 */
using Crashers.Messages;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using Happy.Messages;
using Happy.Utils;
using UnityEngine;
using Zenject;

namespace Crashers.Commands
{
    public class CollectDailyQuestCrateCommand : GameSparksEventCommand<CollectDailyQuestCrateMsg>
    {
        const string LOG_TAG            = nameof(CollectDailyQuestCrateCommand);
        const string EVENT_CODE         = "CollectDailyQuestCrate";

        [Inject] NotificationUtils NotificationUtils;

        IHappyMessengerHub MessengerHub;
        UserAccount UserAccount;

        public CollectDailyQuestCrateCommand(IHappyMessengerHub messengerHub, UserAccount userAccount)
            : base(LOG_TAG, EVENT_CODE)
        {
            MessengerHub = messengerHub;
            UserAccount = userAccount;
        }

        /// <summary>
        /// Unlike CollectDailyQuestCommand, this request sends neither a quest id nor a session id.
        /// </summary>
        protected override void PrepareRequest(LogEventRequest request, CollectDailyQuestCrateMsg message)
        {}

        protected override void HandleErrorResponse(LogEventResponse response)
        {
            MessengerHub.Publish(new CollectDailyQuestCrateMsg.Failure(this));
        }

        protected override void HandleSuccessResponse(LogEventResponse response)
        {
            // Reward is read with GetGSData. The account is not credited; only the converted
            // reward is handed to listeners.
            RewardData          rewardData =    JsonUtils.ToObject<RewardData>(response.ScriptData.GetGSData("Reward").JSON);
            rewardData.RewardMaterials =        UserAccount.ConvertRawMaterialsToMaterialData(rewardData.Materials);
            
            MessengerHub.Publish(new CollectDailyQuestCrateMsg.Success(this, rewardData));
        }

        /// <summary>
        /// The locals are null, so this body is not meant to run. It only names the generic calls
        /// for CollectDailyQuestCrateMsg.
        /// </summary>
        public new static void _ForceAoT()
        {
            CommandDispatcher obj = null;
            obj.RegisterCommand<CollectDailyQuestCrateMsg>();

            CommandFactory factObj = null;
            factObj.Create<CollectDailyQuestCrateMsg>();
        }

        public static void RegisterWithDispatcher(ICommandDispatcher dispatcher)
        {
            dispatcher.RegisterCommand<CollectDailyQuestCrateMsg>();
        }
    }
}
