/*
 * Claims the daily-challenge crate through a GameSparks log event that carries no attributes. A
 * successful reply is read for its Reward object, which is forwarded in a Success message without
 * any change to the user account. An error publishes a Failure.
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
    class ClaimDailyChallengeCrateCommand : GameSparksEventCommand<ClaimDailyChallengeCrateMsg>
    {
        const string LOG_TAG            = nameof(ClaimDailyChallengeCrateCommand);
        const string EVENT_CODE         = "ClaimDailyChallengeCrate";

        [Inject] NotificationUtils NotificationUtils;

        IHappyMessengerHub MessengerHub;

        public ClaimDailyChallengeCrateCommand(IHappyMessengerHub messengerHub, UserAccount userAccount)
            : base(LOG_TAG, EVENT_CODE)
        {
            MessengerHub = messengerHub;
        }

        /// <summary>
        /// No attributes are set, so the request is identified by its event code alone.
        /// </summary>
        protected override void PrepareRequest(LogEventRequest request, ClaimDailyChallengeCrateMsg message)
        {}

        protected override void HandleErrorResponse(LogEventResponse response)
        {
            MessengerHub.Publish(new ClaimDailyChallengeCrateMsg.Failure(this));
        }

        protected override void HandleSuccessResponse(LogEventResponse response)
        {
            // Reward must be present in ScriptData. Its JSON is deserialized into RewardData and
            // passed on as it is, with no materials conversion.
            RewardData rewardData =          JsonUtils.ToObject<RewardData>(response.ScriptData.GetObject("Reward").JSON);
            
            MessengerHub.Publish(new ClaimDailyChallengeCrateMsg.Success(this, rewardData));
        }

        /// <summary>
        /// The locals are null, so this body is not meant to run. It only names the generic calls
        /// for ClaimDailyChallengeCrateMsg.
        /// </summary>
        public new static void _ForceAoT()
        {
            CommandDispatcher obj = null;
            obj.RegisterCommand<ClaimDailyChallengeCrateMsg>();

            CommandFactory factObj = null;
            factObj.Create<ClaimDailyChallengeCrateMsg>();
        }

        public static void RegisterWithDispatcher(ICommandDispatcher dispatcher)
        {
            dispatcher.RegisterCommand<ClaimDailyChallengeCrateMsg>();
        }
    }
}
