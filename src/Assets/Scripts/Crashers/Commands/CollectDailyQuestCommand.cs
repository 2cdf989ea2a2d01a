/*
 * Collects one daily quest's reward for the current session. PrepareRequest remembers the quest id
 * in a field and sends it along with the session id. The success handler converts the reward's raw
 * materials and publishes Success with that stored id. On error the server's localisation id is
 * published with the Failure, and the id SESSION EXPIRED also ends the session.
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
    class CollectDailyQuestCommand : GameSparksEventCommand<CollectDailyQuestMsg>
    {
        const string LOG_TAG            = nameof(CollectDailyQuestCommand);
        const string EVENT_CODE         = "CollectDailyQuest";

        [Inject] NotificationUtils NotificationUtils;

        IHappyMessengerHub MessengerHub;
        UserAccount UserAccount;
        /// <summary>
        /// Set in PrepareRequest and read in HandleSuccessResponse, so it holds the id of the last
        /// request this instance prepared.
        /// </summary>
        string DailyQuestId;

        public CollectDailyQuestCommand(IHappyMessengerHub messengerHub, UserAccount userAccount)
            : base(LOG_TAG, EVENT_CODE)
        {
            MessengerHub = messengerHub;
            UserAccount = userAccount;
        }

        protected override void PrepareRequest(LogEventRequest request, CollectDailyQuestMsg message)
        {
            DailyQuestId = message.DailyQuestId;
            request.SetEventAttribute("DailyQuestId",   message.DailyQuestId);
            request.SetEventAttribute("SessionId",      UserAccount.SessionId);
        }

        protected override void HandleErrorResponse(LogEventResponse response)
        {
            // The Failure is published before the session check, so listeners receive it even when
            // the session is then ended. A null locaId never equals the literal and ends nothing.
            string errorLocId = response.Errors.GetString("locaId");
            MessengerHub.Publish(new CollectDailyQuestMsg.Failure(this, errorLocId));

            if (errorLocId == "SESSION EXPIRED")
            {
                SessionEnder.EndSession();
            }
        }

        protected override void HandleSuccessResponse(LogEventResponse response)
        {
            RewardData          rewardData =    JsonUtils.ToObject<RewardData>(response.ScriptData.GetGSData("Reward").JSON);
            // RewardMaterials is filled from the raw Materials through UserAccount's conversion.
            // The account itself is not credited here.
            rewardData.RewardMaterials =        UserAccount.ConvertRawMaterialsToMaterialData(rewardData.Materials);
            
            MessengerHub.Publish(new CollectDailyQuestMsg.Success(this, rewardData, DailyQuestId));
        }

        public new static void _ForceAoT()
        {
            CommandDispatcher obj = null;
            obj.RegisterCommand<CollectDailyQuestMsg>();

            CommandFactory factObj = null;
            factObj.Create<CollectDailyQuestMsg>();
        }

        public static void RegisterWithDispatcher(ICommandDispatcher dispatcher)
        {
            dispatcher.RegisterCommand<CollectDailyQuestMsg>();
        }
    }
}
