using System;
using UnityEngine;
using Happy.Messages;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;
using Happy.Utils;
using Crashers.UI;

namespace Crashers.Commands
{
	/// <summary>
	/// GameSparks Event Command class that is used to start a new session and get user details from the server
	/// </summary>
	public class SendDeviceDataCommand : GameSparksEventCommand<SendDeviceDataMsg>
	{
		const string LOG_TAG = "SendDeviceDataCommand";
		const string EVENT_CODE = "SendDeviceData";

		IHappyMessengerHub MessengerHub;
		
		public SendDeviceDataCommand( IHappyMessengerHub messengerHub ) : base( LOG_TAG, EVENT_CODE )
		{
			MessengerHub = messengerHub;
		}
		
		protected override void PrepareRequest( LogEventRequest request, SendDeviceDataMsg message )
		{
			request.SetEventAttribute( "Platform", Application.platform.ToString() );
			request.SetEventAttribute( "BuildNumber", Application.version ); // Getting Unity Project Version (PlayerSettings)
			request.SetEventAttribute( "DeviceModel", SystemInfo.deviceModel );
			request.SetEventAttribute( "OSVersion", SystemInfo.operatingSystem );
			request.SetEventAttribute( "FrontEndVersion", (int) FrontEndVersion.BUILD_VERSION );
			request.SetEventAttribute( "SaveGameVersion", (int) FrontEndVersion.SAVEGAME_VERSION );
			request.SetEventAttribute( "Language", Application.systemLanguage.ToString() );
		}
		
		protected override void HandleErrorResponse( LogEventResponse response )
		{
			// Let any listeners know that this request has failed
			// This is helpful for listeners that need to decide when to allow the
			// player to get into the game
			SendDeviceErrorType errorType = SendDeviceErrorType.None;
			// A response without errors still publishes Failure, with error type None.
			if( response.HasErrors )
			{
				// The front-end check and the save-version check both read the same "exception"
				// string, so at most one branch matches. Any other string leaves None.
				if( response.Errors.GetString( "exception" ) == "FRONTENDVERSION_NOT_LATEST" )
				{
					errorType = SendDeviceErrorType.VersionOutdated;
				} else if( response.Errors.GetString( "exception" ) == "FRONTENDVERSION_TOO_HIGH" ) {
					errorType = SendDeviceErrorType.VersionTooHigh;
				}

				if( response.Errors.GetString( "exception" ) == "SAVE_VERSION_TOO_HIGH" ) {
					errorType = SendDeviceErrorType.SaveGameTooHigh;
				} else if( response.Errors.GetString( "exception" ) == "SAVE_VERSION_OUTDATED" ) {
					errorType = SendDeviceErrorType.SaveGameOutdated;
				}

				Debug.Log( response.Errors.JSON );
			}
			
			MessengerHub.Publish( new SendDeviceDataMsg.Failure( this, errorType ) );
		}
		
		protected override void HandleSuccessResponse( LogEventResponse response )
		{
			bool isMaintenance = false;
			GSData maintenanceMessage = null;

			// The maintenance fields are read only when the flag is present. Otherwise it stays
			// false and the message stays null.
			if ( response.ScriptData.GetBoolean("Maintenance") != null )
			{
				isMaintenance = response.ScriptData.GetBoolean("Maintenance").Value;
				maintenanceMessage = response.ScriptData.GetGSData("MaintenanceMessage");
			}
			
			// Notify listeners that the command has been received
			MessengerHub.Publish( new SendDeviceDataMsg.Success( this, isMaintenance, maintenanceMessage ) );

			//Used for the debug canvas, contains the game sparks name
			DebugCanvas.GameSparksUserName = response.ScriptData.GetString( "UserId" );

			//Used for the debug canvas, contains the reset count datetime values
			if( response.ScriptData.GetInt( "ResetCount" ) != null )
			{
				// The cast is only reached after the null check above.
				DebugCanvas.GameSparksResetCount = (int)response.ScriptData.GetInt( "ResetCount" );
			}

			// A missing or zero ResetYear means no reset date, so an empty string is shown.
			if( response.ScriptData.GetInt( "ResetYear" ) == 0 || response.ScriptData.GetInt( "ResetYear" ) == null )
			{
				DebugCanvas.GameSparksLastResetDate = String.Empty;
			} else
			{
				int? resetDay = response.ScriptData.GetInt( "ResetDay" );
				int? resetMonth = response.ScriptData.GetInt( "ResetMonth" );
				int? resetYear = response.ScriptData.GetInt( "ResetYear" );
				int? resetHour = response.ScriptData.GetInt( "ResetHour" );
				int? resetMinute = response.ScriptData.GetInt( "ResetMinute" );
				
				// Numbers are not padded and any null part prints as empty. For example day 5,
				// month 3, hour 9, minute 7 give "5.3.<year> 9:7".
				DebugCanvas.GameSparksLastResetDate = resetDay + "." + resetMonth + "." + resetYear + " " + resetHour + ":" + resetMinute;
			}

			// This runs only on success, after the user id has been stored.
			HockeyAppHelper.Instance.Init(); // 'login' to Hockey when we retrieve GS ID

		}
		
		public static void _ForceAoT()
		{
			CommandDispatcher dispatcher = null;
			dispatcher.RegisterCommand<SendDeviceDataMsg>();
			CommandFactory factory = null;
			factory.Create<SendDeviceDataMsg>();
		}
		
		public static void RegisterWithDispatcher( ICommandDispatcher dispatcher )
		{
			dispatcher.RegisterCommand<SendDeviceDataMsg>();
		}
	}
}
