/*
 * Sends the AdvertReward event carrying only the session id. On success it updates the player's
 * health data from the response, triggers the account's change message and publishes success. On
 * an error it publishes a failure and ends the session when the locaId is "SESSION EXPIRED".
 */
using System;
using Crashers;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

using FeedbackClient = Happy.Feedback_.Feedback;
using Happy.Messages;

namespace Crashers
{
    public class AdvertRewardCommand : GameSparksEventCommand<AdvertRewardMsg>
	{
		private const string LOG_TAG = "AdvertRewardCommand";
		private const string EventCode = "AdvertReward";

		private IHappyMessengerHub MessengerHub;
		private UserAccount UserAccount;
		
		
		/// <summary>
		/// The base receives literal strings equal to LOG_TAG and EventCode.
		/// </summary>
		public AdvertRewardCommand(IHappyMessengerHub messengerHub, UserAccount userAccount) : base("AdvertRewardCommand", "AdvertReward")
		{
			MessengerHub = messengerHub;
			UserAccount = userAccount;
		}
		
		protected override void PrepareRequest(GameSparks.Api.Requests.LogEventRequest request, AdvertRewardMsg message)
		{
			request.SetEventAttribute("SessionId", UserAccount.SessionId);
		}
		
		protected override void HandleErrorResponse(GameSparks.Api.Responses.LogEventResponse response)
		{
            MessengerHub.Publish(new AdvertRewardMsg.Failure(this));

            if (response.Errors.GetString("locaId") == "SESSION EXPIRED")
            {
                SessionEnder.EndSession();
            }
        }
		
		protected override void HandleSuccessResponse(GameSparks.Api.Responses.LogEventResponse response)
		{
            UserAccount.UpdatePlayerHealthData(GetHealthDataFromResponse(response));
			
            UserAccount.TriggerChangeMessage();

            MessengerHub.Publish(new AdvertRewardMsg.Success(this));
        }

        /// <summary>
        /// A missing PlayerHealthData object returns the account's current data. JSON that fails to
        /// deserialize is logged to the feedback client under "AdReward", and the method returns
        /// null, which is then passed to UpdatePlayerHealthData.
        /// </summary>
        PlayerHealthData GetHealthDataFromResponse(LogEventResponse response)
        {
            var data = response.ScriptData.GetGSData("PlayerHealthData");
            if (data == null)
            {
                return UserAccount.PlayerHealthData;
            }

            string json = data.JSON;
            PlayerHealthData phData = null;
            try
            {
                phData = Happy.Utils.JsonUtils.ToObject<PlayerHealthData>(json);
            }
            catch (Exception ex)
            {
                FeedbackClient.Log("AdReward", ex.Message);
            }
            return phData;
        }

        public static void _ForceAoT()
		{
			CommandDispatcher o = null;
			o.RegisterCommand<AdvertRewardMsg>();
			
			CommandFactory cf = null;
			cf.Create<AdvertRewardMsg>();
		} 
		
		
		/// <summary>
		/// Registers AdvertRewardMsg with the given dispatcher.
		/// </summary>
		public static void RegisterWithDispatcher(ICommandDispatcher dispatcher)
		{
			dispatcher.RegisterCommand<AdvertRewardMsg>();
		}
	}
}
