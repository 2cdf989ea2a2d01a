/*
 * Asks the server to grant a nudge reward item and relays the claim token it returns.
 * PrepareRequest copies the item's name, quantity and security token into event attributes.
 * Success publishes the RewardClaimToken string, and an error publishes a Failure.
 */
using UnityEngine;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;
using Happy.Messages;
using Happy.Utils;

namespace Crashers
{
    public class ClaimNudgeRewardCommand : GameSparksEventCommand<ClaimNudgeRewardMsg> {
		const string LOG_TAG = "ClaimRewardCommand";
		const string EVENT_CODE = "ClaimNudgeReward";

		IHappyMessengerHub MessageHub;

		public ClaimNudgeRewardCommand (IHappyMessengerHub messageHub) : base (LOG_TAG, EVENT_CODE) {
			MessageHub = messageHub;
		}

		protected override void PrepareRequest (LogEventRequest request, ClaimNudgeRewardMsg message) {
			// The item's name is sent under the attribute ItemId. RewardItem is dereferenced three
			// times, so the message must carry one.
			request.SetEventAttribute("ItemId", message.RewardItem.name);
			request.SetEventAttribute("Quantity", message.RewardItem.quantity);
			request.SetEventAttribute("SecurityToken", message.RewardItem.securityToken);
		}

		protected override void HandleErrorResponse (LogEventResponse response) {
			MessageHub.Publish(new ClaimNudgeRewardMsg.Failure(this));
		}

		protected override void HandleSuccessResponse (LogEventResponse response) {
			// The token is read from BaseData rather than ScriptData, unlike the other commands
			// here.
			MessageHub.Publish(new ClaimNudgeRewardMsg.Success(this, response.BaseData.GetString("RewardClaimToken")));
		}

		public new static void _ForceAoT () {
			CommandDispatcher obj = null;
			obj.RegisterCommand<ClaimNudgeRewardMsg>();

			CommandFactory factObj = null;
			factObj.Create<ClaimNudgeRewardMsg>();
		}

		public static void RegisterWithDispatcher (ICommandDispatcher dispatcher) {
			dispatcher.RegisterCommand<ClaimNudgeRewardMsg>();
		}
	}
}
