using System;
using System.Collections.Generic;
using Happy.Feedback_;
using Happy.Messages;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using System.Diagnostics;
using Happy.Utils;

namespace Crashers
{
	/// <summary>
	/// This command will get the UserAccount data from the gamesparks server
	/// </summary>
	internal class RequestAccountDetailsCommand : ICommandFinder, ICommand<RequestAccountDetailsMsg>
	{
		const string LOG_TAG = "RequestAccountDetailsCommand";

		UserAccount UserAccount;
		IHappyMessengerHub MessengerHub;

		/// <summary>
		/// Measures the time from sending the request to receiving its response, and only feeds the
		/// performance log line.
		/// </summary>
		Stopwatch 	Stopwatch = new Stopwatch();
		
		public RequestAccountDetailsCommand( UserAccount userAccount, IHappyMessengerHub messengerHub )
		{
			UserAccount = userAccount;
			MessengerHub = messengerHub;
		}
		
		//==========================================================================
		// PUBLIC METHODS
		//==========================================================================

		public void Execute( RequestAccountDetailsMsg message )
		{
			Feedback.Log( LOG_TAG, "Executing RequestAccountDetailsCommand" );
			
			AccountDetailsRequest request = new AccountDetailsRequest();
			Stopwatch.Start();
			request.Send( HandleResponse );
		}

		//==========================================================================
		// METHODS
		//==========================================================================

		void HandleResponse( AccountDetailsResponse response )
		{
			Stopwatch.Stop();
			Feedback.Log( "GameSparksPerformance", "RequestAccountDetails request took {0} ms", Stopwatch.ElapsedMilliseconds );
			Feedback.Log( "GameSparks", "RequestAccountDetails response: " + response.JSONString );
			
			// On a server error the local account is left untouched and listeners only get
			// Failure.
			if ( response.HasErrors )
			{
				Feedback.Log( LOG_TAG, response.Errors.JSON );
				MessengerHub.Publish( new RequestAccountDetailsMsg.Failure( this ) );
				return;
			}

			//Process the user details given from the server to set the user account
			//data
			if( UpdateAccount( response ) )
			{
				//Notify any listeners that a request has completed successfully,
				//This is helpful for listeners that need to decide when to respond
				//to things, for example to decide when the tutorial can start
				//(so we don't start tutorial before receiving the account details,
				//as tutorial needs some of that data)
				MessengerHub.Publish( new RequestAccountDetailsMsg.Success( this ) );
				return;
			}
			
			//There was a problem updating the User Account, notify listeners
			MessengerHub.Publish( new RequestAccountDetailsMsg.Failure( this ) );
		}
		
		/// <summary>
		/// Returns false only when the account JSON or the virtual goods JSON fails to parse, and
		/// then nothing on the local account has changed. Otherwise it always returns true.
		/// </summary>
		bool UpdateAccount( AccountDetailsResponse response )
		{
			var userDataJSON = response.ScriptData.GetGSData( "UserAccount" ).JSON;
			UserAccount updatedAccount;
			Dictionary<String, int> virtualGoods;

			// Both payloads are parsed before anything is written, so a failure in either one
			// leaves the account as it was.
			try
			{
				updatedAccount = userDataJSON.ToObject<UserAccount>();
				virtualGoods = response.VirtualGoods.JSON.ToObject<Dictionary<String, int>>();
			}
			catch ( Exception exception )
			{
				Feedback.Exception( "AccountDetailsResponse", exception, "Error parsing UserAccount JSON: {0}", userDataJSON );
				return false;
			}
			
			// SetData runs first, so the server script values below override whatever the parsed
			// account held for those fields.
			UserAccount.SetData( updatedAccount );
			
			// Get user's time offer setting, to match the server
			var disableTimedOffers = response.ScriptData.GetBoolean( "DisableTimedOffers" );
			// Null when the server leaves the flag out, and then the value from SetData stays.
			if ( disableTimedOffers != null )
			{
				UserAccount.DisableTimedOffers = disableTimedOffers.GetValueOrDefault();
			}

			//Get session id from the gamesparks account so it can be sent with
			//subsequent requests
			string sessionId = response.ScriptData.GetString( "SessionId" );
			UserAccount.SessionId = sessionId;

			// This only ever sets the flag and never clears it, so an empty goods list keeps any
			// earlier true.
			if ( virtualGoods.Count > 0 )
			{
				UserAccount.VirtualGoodsToConsume = true;
			}

			return true;
		}

		/// <summary>
		/// The locals are null, so these calls reach no real dispatcher or factory. The body only
		/// names the generic instantiations for this message type.
		/// </summary>
		public static void _ForceAoT()
		{
			CommandDispatcher dispatcher = null;
			dispatcher.RegisterCommand<RequestAccountDetailsMsg>();
			CommandFactory factory = null;
			factory.Create<RequestAccountDetailsMsg>();
		}

		#region ICommand implementation

		public static void RegisterWithDispatcher( ICommandDispatcher dispatcher )
		{
			dispatcher.RegisterCommand<RequestAccountDetailsMsg>();
		}

		#endregion
	}
}
