/*
 * Debug command that grants an amount of experience through the server and copies the resulting
 * level state back into the account. On success the experience, level, claim flag, unclaimed
 * currency and currency are overwritten with the reply's values, and then a single change message
 * is raised. Errors are reported as a CheatCurrencyMsg failure.
 */
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;
using Happy.Messages;
using Happy.Utils;
using UnityEngine;

namespace Crashers {
	public class CheatXPCommand : GameSparksEventCommand<CheatXPMsg> {
		const string LOG_TAG = "CheatXPCommand";
		const string EVENT_CODE = "CheatExperience";

		IHappyMessengerHub MessageHub;
		UserAccount UserAccount;

		public CheatXPCommand( IHappyMessengerHub messageHub, UserAccount userAccount ) : base( LOG_TAG, EVENT_CODE ) {
			MessageHub = messageHub;
			UserAccount = userAccount;
		}

		protected override void PrepareRequest( LogEventRequest request, CheatXPMsg message ) {
			request.SetEventAttribute("ExperienceAmount", message.XPAmount);
		}

		protected override void HandleErrorResponse( LogEventResponse response ) {
			// Published as CheatCurrencyMsg.Failure, so only listeners of that message see errors
			// from this command.
			MessageHub.Publish<CheatCurrencyMsg.Failure>(new CheatCurrencyMsg.Failure(this));
		}

		protected override void HandleSuccessResponse(LogEventResponse response) {
			// Values are replaced, not added. Every key must be present, since each nullable is
			// unwrapped with .Value.
			UserAccount.ExperienceData.LevelCanClaim = response.ScriptData.GetBoolean("PlayerLevelCanClaim").Value;
			UserAccount.ExperienceData.Experience = response.ScriptData.GetInt("PlayerExperience").Value;
			UserAccount.ExperienceData.ExperienceToNextLevel = response.ScriptData.GetInt("PlayerExperienceToNextLevel").Value;
			UserAccount.ExperienceData.Level = response.ScriptData.GetInt("PlayerLevel").Value;
			UserAccount.ExperienceData.UnclaimedCurrency = JsonUtils.ToObject<Currency>(response.ScriptData.GetObject("PlayerUnclaimedCurrency").JSON);
			UserAccount.Currency = JsonUtils.ToObject<Currency>( response.ScriptData.GetObject("Currency").JSON );
			// Raised once, after all fields are set, so listeners see level, experience and
			// currency updated together.
			UserAccount.TriggerChangeMessage();
		}

		public new static void _ForceAoT() {
			CommandDispatcher obj = null;
			obj.RegisterCommand<CheatXPMsg>();

			CommandFactory factObj = null;
			factObj.Create<CheatXPMsg>();
		}

		public static void RegisterWithDispatcher(ICommandDispatcher dispatcher) {
			dispatcher.RegisterCommand<CheatXPMsg>();
		}
	}
}
