/*
 * Fetches the player's daily challenges through the GameSparks GetDailyChallenges event, using the
 * GameSparksEventCommand base, which is built from the log tag and event code. On success each
 * entry of the DailyChallenges script-data list becomes a DailyChallengeData through a JSON round
 * trip. The list is stored on UserAccount, then UserAccountChangedMsg is published, followed by
 * GetDailyChallengesMsg.Success with the HaveDailyChallengesChanged flag. Error responses publish
 * Failure.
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
using Happy.Extensions;

namespace Crashers.Commands {
    class GetDailyChallengesCommand : GameSparksEventCommand<GetDailyChallengesMsg>
    {
        private const string LOG_TAG = "GetDailyChallengesCommand";
        private const string EVENT_CODE = "GetDailyChallenges";

        private IHappyMessengerHub MessengerHub;
        private UserAccount UserAccount;

        public GetDailyChallengesCommand(IHappyMessengerHub messengerHub,  UserAccount userAccount)
            : base(LOG_TAG, EVENT_CODE)
        {
            MessengerHub = messengerHub;
            UserAccount = userAccount;
        }

        /// <summary>
        /// The event takes no attributes, so nothing is added to the request.
        /// </summary>
        protected override void PrepareRequest(LogEventRequest request, GetDailyChallengesMsg message) 
        {
        }

        protected override void HandleErrorResponse(LogEventResponse response) 
        {
            MessengerHub.Publish(new GetDailyChallengesMsg.Failure(this));
        }

        protected override void HandleSuccessResponse(LogEventResponse response) 
        {
            List<object> dailyChallengeObjects = response.ScriptData.GetObjectList("DailyChallenges");
            List<DailyChallengeData> dailyChallenges = GetDailyChallengesFromObjects(dailyChallengeObjects);

            // The flag is required: .Value on a missing key throws, and because this comes before
            // the assignment below, UserAccount keeps its old list in that case.
            var changed = response.ScriptData.GetBoolean("HaveDailyChallengesChanged").Value;

            // The account is updated before either message goes out, so UserAccountChangedMsg
            // listeners already see the new list.
            UserAccount.DailyChallenges = dailyChallenges;

            MessengerHub.Publish(new UserAccountChangedMsg(this, UserAccount));
            MessengerHub.Publish(new GetDailyChallengesMsg.Success(this, dailyChallenges, changed));
        }

        public static void _ForceAoT()
        {
            // Commands
            CommandDispatcher dispatcher = null;
            dispatcher.RegisterCommand<GetDailyChallengesMsg>();

            // Signals
            CommandFactory commandFactory = null;
            commandFactory.Create<GetDailyChallengesMsg>();
        }

        public static void RegisterWithDispatcher(ICommandDispatcher dispatcher)
        {
            dispatcher.RegisterCommand<GetDailyChallengesMsg>();
        }

        /// <summary>
        /// Each element is turned back into JSON and parsed as DailyChallengeData, so fields map by
        /// name; an empty server list yields an empty result, and order is kept.
        /// </summary>
        private List<DailyChallengeData> GetDailyChallengesFromObjects(List<object> dailyChallengeObjects) {
            List<DailyChallengeData> dailyChallenges = new List<DailyChallengeData>();

            foreach (var dailyChallengeObject in dailyChallengeObjects) {
                
                var json = JsonUtils.ToJson<object>(dailyChallengeObject);
                DailyChallengeData dailyChallenge = JsonUtils.ToObject<DailyChallengeData>(json);

                dailyChallenges.Add(dailyChallenge);
            }

            return dailyChallenges;
        }
    }
}
