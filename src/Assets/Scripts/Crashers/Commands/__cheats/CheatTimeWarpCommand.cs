/*
 * Debug command that asks the server to shift time by a number of seconds for a given type and
 * refreshes player health data from the reply. An error publishes a Failure with the server's
 * CheatError text. A success that carries health data updates the account, raises its change
 * message and publishes the car-health cheat Success. A success without ScriptData or without
 * PlayerHealthData publishes nothing.
 */
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using System;
using System.Text;
using Happy.Messages;
using Happy.Utils;
using UnityEngine;

namespace Crashers {
	public class CheatTimeWarpCommand : GameSparksEventCommand<CheatTimeWarpMsg> {

		const string LOG_TAG = "CheatTimeWarpCommand";
		const string EVENT_CODE = "CheatTimeWarp";

		IHappyMessengerHub MessageHub;
		UserAccount UserAccount;

		public CheatTimeWarpCommand( IHappyMessengerHub messageHub, UserAccount userAccount ) : base( LOG_TAG, EVENT_CODE ) {
			UserAccount = userAccount;
			MessageHub = messageHub;
		}

		protected override void PrepareRequest( LogEventRequest request, CheatTimeWarpMsg message ) {
			// Seconds is sent under the attribute name Time.
			request.SetEventAttribute( "Time", message.Seconds );
			request.SetEventAttribute( "Type", message.Type );
		}

		protected override void HandleErrorResponse( LogEventResponse response ) {
			MessageHub.Publish<CheatTimeWarpMsg.Failure>(new CheatTimeWarpMsg.Failure(this, response.Errors.GetString("CheatError")));
		}

		protected override void HandleSuccessResponse ( LogEventResponse response ) {
			// Nothing in the reply to apply, so no message is published either.
			if (response.ScriptData == null) {
				return;
			}

			GetHealthDataFromResponse(response);
		}

		private void GetHealthDataFromResponse( LogEventResponse response ) {
			var healthDataObject = response.ScriptData.GetGSData("PlayerHealthData");

			if (healthDataObject == null) {
				return;
			}

			var json = healthDataObject.JSON;
			var healthData = JsonUtils.ToObject<PlayerHealthData>(json);
			// The update comes before TriggerChangeMessage so that listeners read the new health
			// data.
			UserAccount.UpdatePlayerHealthData(healthData);
			UserAccount.TriggerChangeMessage();

			// Reuses the cheat set car health success message.
			MessageHub.Publish<CheatSetCarHealthMsg.Success>(new CheatSetCarHealthMsg.Success(this));
		}

		public new static void _ForceAoT() {
			CommandDispatcher obj = null;
			obj.RegisterCommand<CheatTimeWarpMsg>();

			CommandFactory factObj = null;
			factObj.Create<CheatTimeWarpMsg>();
		}

		public static void RegisterWithDispatcher( ICommandDispatcher dispatcher ) {
			dispatcher.RegisterCommand<CheatTimeWarpMsg>();
		}
	}
}
