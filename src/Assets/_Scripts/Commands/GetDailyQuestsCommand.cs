/*
 * Fetches the player's daily quests through the GameSparks GetDailyQuests event via the
 * GameSparksEventCommand base. On success the DailyQuests script-data list, read as GSData, is
 * parsed entry by entry into DailyQuestData. The result is stored on UserAccount.DailyQuests, then
 * UserAccountChangedMsg and GetDailyQuestsMsg.Success, carrying the HaveDailyQuestsChanged flag,
 * are published in that order. Error responses publish Failure.
 */
#pragma warning disable 468

using System.Collections.Generic;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;
using Happy.Messages;
using Happy.Utils;
using UnityEngine;
using Zenject;
using Happy.Analytics;
using Crashers.Messages;

namespace Crashers.Commands {
    class GetDailyQuestsCommand : GameSparksEventCommand<GetDailyQuestsMsg>
    {
        private const string LOG_TAG = "GetDailyQuestsCommand";
        private const string EVENT_CODE = "GetDailyQuests";

        private IHappyMessengerHub MessengerHub;
        private UserAccount UserAccount;

        public GetDailyQuestsCommand(IHappyMessengerHub messengerHub,  UserAccount userAccount)
            : base(LOG_TAG, EVENT_CODE)
        {
            MessengerHub = messengerHub;
            UserAccount = userAccount;
        }

        /// <summary>
        /// The event needs no attributes, so the request is sent as the base prepared it.
        /// </summary>
        protected override void PrepareRequest(LogEventRequest request, GetDailyQuestsMsg message) 
        {
        }

        protected override void HandleErrorResponse(LogEventResponse response) 
        {
            MessengerHub.Publish(new GetDailyQuestsMsg.Failure(this));
        }

        protected override void HandleSuccessResponse(LogEventResponse response) 
        {
            // Entries arrive as GSData, so each one's JSON text can be parsed directly without
            // serialising it again first.
            List<GSData> dailyQuestObjects = response.ScriptData.GetGSDataList("DailyQuests");
            List<DailyQuestData> dailyQuests = GetDailyChallengesFromGSData(dailyQuestObjects);

            // .Value throws if HaveDailyQuestsChanged is missing, which happens before UserAccount
            // is modified.
            var changed = response.ScriptData.GetBoolean("HaveDailyQuestsChanged").Value;

            UserAccount.DailyQuests = dailyQuests;

            // Published after the assignment, so listeners read the updated quest list from the
            // account.
            MessengerHub.Publish(new UserAccountChangedMsg(this, UserAccount));
            MessengerHub.Publish(new GetDailyQuestsMsg.Success(this, dailyQuests, changed));
        }

        public static void _ForceAoT()
        {
            // Commands
            CommandDispatcher dispatcher = null;
            dispatcher.RegisterCommand<GetDailyQuestsMsg>();

            // Signals
            CommandFactory commandFactory = null;
            commandFactory.Create<GetDailyQuestsMsg>();
        }

        public static void RegisterWithDispatcher(ICommandDispatcher dispatcher)
        {
            dispatcher.RegisterCommand<GetDailyQuestsMsg>();
        }

        /// <summary>
        /// Parses every entry's JSON into a DailyQuestData in server order; an empty list yields an
        /// empty result.
        /// </summary>
        private List<DailyQuestData> GetDailyChallengesFromGSData(List<GSData> dailyQuestObjects) {
            List<DailyQuestData> dailyQuests = new List<DailyQuestData>();

            foreach (GSData dailyQuestObject in dailyQuestObjects) {
                var json = dailyQuestObject.JSON;
                DailyQuestData dailyQuest = JsonUtils.ToObject<DailyQuestData>(json);
                
                dailyQuests.Add(dailyQuest);
            }

            return dailyQuests;
        }
    }
}
