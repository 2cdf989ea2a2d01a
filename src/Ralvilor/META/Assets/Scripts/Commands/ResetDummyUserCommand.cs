/*
 * Sends replacement account and daily bonus data to the server, then loads the account the server
 * returns into the shared UserAccount. PrepareRequest encodes each optional part as JSON or as an
 * empty string. On success the account is overwritten and listeners are told; unless an Automation
 * instance exists, the dev UI is then closed and the session ended. Errors publish Failure with
 * the response text.
 */
using System;
using UnityEngine;
using Happy.Messages;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;
using Happy.Utils;
using Happy.Feedback_;
using Crashers.UI;

namespace Crashers
{
	public class ResetDummyUserCommand : GameSparksEventCommand<ResetDummyUserMsg>
	{
		const string LOG_TAG = "ResetDummyUserCommand";
		const string EventCode = "ResetDummyUser";
		
		IHappyMessengerHub MessengerHub;
		UserAccount UserAccount;

		public ResetDummyUserCommand( IHappyMessengerHub messengerHub, UserAccount userAccount ) : base( LOG_TAG, EventCode )
		{
			MessengerHub = messengerHub;
			UserAccount = userAccount;
		}

		protected override void PrepareRequest( LogEventRequest request, ResetDummyUserMsg msg )
		{
			if ( msg.DailyBonus == null )
			{
				request.SetEventAttribute( "DailyBonus", String.Empty );
			}

			// Each attribute is set on every path: as JSON when the part is present, and as an
			// empty string when it is null.
			if ( msg.UserAccount != null )
			{
				//Pass the new user account data to the server
				var accountJSON = msg.UserAccount.ToJson();
				request.SetEventAttribute( "UserAccount", accountJSON );
				
				Feedback.Log( LOG_TAG, "Send Reset Dummy User: " + accountJSON );
			} else
			{
				request.SetEventAttribute( "UserAccount", String.Empty );
			}

			if ( msg.DailyBonus != null )
			{
				var dailyBonusJson = msg.DailyBonus.ToJson();
				request.SetEventAttribute( "DailyBonus", dailyBonusJson );
			} else
			{
				request.SetEventAttribute( "DailyBonus", String.Empty );
			}
		}
		
		protected override void HandleErrorResponse( LogEventResponse response )
		{
			MessengerHub.Publish( new ResetDummyUserMsg.Failure( this, response.ToString() ) );
		}
		
		protected override void HandleSuccessResponse( LogEventResponse response )
		{
			GSData responseDataObj = response.ScriptData.GetObject( "UserAccount" );
			UserAccount responseData = responseDataObj.JSON.ToObject<UserAccount>();
			
			// SetData is given the parsed copy, and the shared UserAccount instance is kept rather
			// than replaced.
			UserAccount.SetData( responseData );
			
			MessengerHub.Publish( new ResetDummyUserMsg.Success( this ) );
			
			UserAccount.TriggerChangeMessage();

			//Close the UI
			if( Automation.Instance != null )
			{
				return; //Don't close UI during automation testing
			}

			// GameObject.Find returns null when no active object has this name, so each null check
			// lets the reset finish even when no dev UI is present.
			GameObject devUI = GameObject.Find( "UI_Dev" );
			if( devUI != null )
			{
				UI_Dev ui = devUI.GetComponent<UI_Dev>();
				if( ui != null )
				{
					ui.CloseDevUI();
				}
			}
			
			SessionEnder.EndSession(); //Ends the session
		}
		
		public static void _ForceAoT()
		{
			CommandDispatcher dispatcher = null;
			dispatcher.RegisterCommand<ResetDummyUserMsg>();
			CommandFactory factory = null;
			factory.Create<ResetDummyUserMsg>();
		}
		
		public static void RegisterWithDispatcher( ICommandDispatcher dispatcher )
		{
			dispatcher.RegisterCommand<ResetDummyUserMsg>();
		}
	}
}
