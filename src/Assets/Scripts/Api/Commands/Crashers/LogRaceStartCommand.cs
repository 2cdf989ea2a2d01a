/*
 * Reports the start of a race to the server with the race id, district, difficulty, restart flag
 * and opponent details, most of them read from the user account, and returns the player's health
 * data from the reply. Both Success and Failure carry health data, which falls back to the
 * account's current health when the response has none. PrepareRequest also uses up the pending
 * multiplayer opponent index by resetting it to -1.
 */
namespace Crashers
{
	using Happy.Messages;
	using Happy.Utils;
	using GameSparks.Api.Requests;
	using GameSparks.Api.Responses;
	using GameSparks.Core;

	public class LogRaceStartCommand : GameSparksEventCommand<LogRaceStartMsg>
	{
        private const string LOG_TAG = "LogRaceStartCommand";
		private const string EVENT_CODE = "LogRaceStart";

		IHappyMessengerHub MessageHub;
		UserAccount UserAccount;

		public LogRaceStartCommand(IHappyMessengerHub messageHub, UserAccount userAccount) : base(LOG_TAG, EVENT_CODE)
		{
			UserAccount = userAccount;
			MessageHub = messageHub;
		}

		protected override void PrepareRequest(LogEventRequest request, LogRaceStartMsg message)
		{
			request.SetDurable(true);
			request.SetEventAttribute("RaceId", message.Race.RaceId);

			// Without a selected location, the district is sent as "district_unspecified".
			if(UserAccount.LastSelectedLocation != null)
			{
				request.SetEventAttribute("District", UserAccount.LastSelectedLocation.RaceTitleId);
			} else
			{
				request.SetEventAttribute("District", "district_unspecified");
			}
			
			request.SetEventAttribute("Difficulty", UserAccount.CurrentRaceOpponentDifficulty.ToString());
			// The restart flag is sent as 1 or 0 rather than as a boolean.
			request.SetEventAttribute("IsRaceRestart", UserAccount.IsRaceRestart ? 1 : 0);

			// -1 means no multiplayer opponent is chosen. Otherwise the index picks a car from
			// PossibleMultiplayerOpponenets and is reset straight away, so a later race start logs
			// "SinglePlayerOpponent" unless a new opponent is picked.
			if(UserAccount.mpOpponentIndex != -1) 
			{
				request.SetEventAttribute("OpponentCarId", UserAccount.PossibleMultiplayerOpponenets[UserAccount.mpOpponentIndex].CarId);
			    UserAccount.mpOpponentIndex = -1;
			} else
			{
				request.SetEventAttribute("OpponentCarId", "SinglePlayerOpponent");
			}

		    if (message.Race.Opponent != null)
		    {
		        // Sent only when the race has an opponent; the value is cast to long for the
		        // attribute.
		        request.SetEventAttribute("OpponentMaxIF", (long)UserAccount.CurrentRaceOpponentMaximumIF);
		    }
		}

		protected override void HandleErrorResponse(LogEventResponse response)
		{
			// Failure also receives health data and the raw response, so its listeners can still
			// update health.
			MessageHub.Publish(new LogRaceStartMsg.Failure(this, GetHealthDataFromResponse(response), response));
		}

		protected override void HandleSuccessResponse(LogEventResponse response)
		{
			PlayerHealthData healthData = GetHealthDataFromResponse(response);

			MessageHub.Publish(new LogRaceStartMsg.Success(this, healthData));
		}

		private PlayerHealthData GetHealthDataFromResponse(LogEventResponse response)
		{
			// Both this check and the one below fall back to the account's current health instead
			// of returning null.
			if(response.ScriptData == null)
			{
				return UserAccount.PlayerHealthData;
			}

			GSData healthDataRaw = response.ScriptData.GetGSData("PlayerHealthData");

			if(healthDataRaw == null) {
				return UserAccount.PlayerHealthData;
			}

			string rawJson = healthDataRaw.JSON;
			PlayerHealthData healthData = JsonUtils.ToObject<PlayerHealthData>(rawJson);

			return healthData;
		}

		public static void RegisterWithDispatcher(ICommandDispatcher dispatcher)
		{
			dispatcher.RegisterCommand<LogRaceStartMsg>();
		}
	}
}
