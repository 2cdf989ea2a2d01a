/*
 * Sends a daily-challenge claim to the server as a GameSparks log event and turns the reply into
 * client state and messages. PrepareRequest puts the chosen challenge index on the request. On
 * success the returned challenge list replaces UserAccount.DailyChallenges, a
 * UserAccountChangedMsg is published, and then a Success message carries the list and the reward.
 * An error only publishes a Failure and leaves the account as it was.
 */
using System.Collections.Generic;
using Crashers.Messages;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using Happy.Messages;
using Happy.Utils;
using UnityEngine;
using Zenject;

namespace Crashers.Commands
{
    class ClaimDailyChallengeCommand : GameSparksEventCommand<ClaimDailyChallengeMsg>
    {
        const string LOG_TAG            = nameof(ClaimDailyChallengeCommand);
        const string EVENT_CODE         = "ClaimDailyChallenge";

        [Inject] NotificationUtils NotificationUtils;

        IHappyMessengerHub MessengerHub;
        UserAccount UserAccount;

        public ClaimDailyChallengeCommand(IHappyMessengerHub messengerHub, UserAccount userAccount)
            : base(LOG_TAG, EVENT_CODE)
        {
            MessengerHub = messengerHub;
            UserAccount = userAccount;
        }

        protected override void PrepareRequest(LogEventRequest request, ClaimDailyChallengeMsg message)
        {
            request.SetEventAttribute("DailyChallengeIndex",    message.DailyChallengeIndex);
        }

        protected override void HandleErrorResponse(LogEventResponse response)
        {
            MessengerHub.Publish(new ClaimDailyChallengeMsg.Failure(this));
        }

        protected override void HandleSuccessResponse(LogEventResponse response)
        {
            // The reply must hold a DailyChallenges list and a Reward object in ScriptData. The
            // list is copied entry by entry in GetDailyChallengesFromObjects.
            List<object> dailyChallengeObjects =    response.ScriptData.GetObjectList("DailyChallenges");
            List<DailyChallengeData> dailyChallenges = GetDailyChallengesFromObjects(dailyChallengeObjects);
            RewardData boughtItemRewardData =       JsonUtils.ToObject<RewardData>(response.ScriptData.GetObject("Reward").JSON);

            // The whole list is replaced rather than one entry edited, so after a claim the
            // account holds exactly what the server returned. UserAccountChangedMsg goes out
            // before Success, so account listeners have updated before claim listeners run.
            UserAccount.DailyChallenges = dailyChallenges;
            MessengerHub.Publish(new UserAccountChangedMsg(this, UserAccount));
            
            MessengerHub.Publish(new ClaimDailyChallengeMsg.Success(this, dailyChallenges, boughtItemRewardData));
        }

        /// <summary>
        /// Both locals are null, so this body is not meant to run. It only names RegisterCommand
        /// and Create closed over ClaimDailyChallengeMsg.
        /// </summary>
        public new static void _ForceAoT()
        {
            CommandDispatcher obj = null;
            obj.RegisterCommand<ClaimDailyChallengeMsg>();

            CommandFactory factObj = null;
            factObj.Create<ClaimDailyChallengeMsg>();
        }

        public static void RegisterWithDispatcher(ICommandDispatcher dispatcher)
        {
            dispatcher.RegisterCommand<ClaimDailyChallengeMsg>();
        }

        /// <summary>
        /// Round-trips each raw object through JSON into a DailyChallengeData and keeps the
        /// server's order. An empty input list gives an empty result.
        /// </summary>
        List<DailyChallengeData> GetDailyChallengesFromObjects(List<object> dailyChallengeObjects)
        {
            var dailyChallenges = new List<DailyChallengeData>();

            foreach (object dailyChallengeObject in dailyChallengeObjects)
            {
                string json = dailyChallengeObject.ToJson();
                var dailyChallenge = json.ToObject<DailyChallengeData>();

                dailyChallenges.Add(dailyChallenge);
            }

            return dailyChallenges;
        }
    }
}
