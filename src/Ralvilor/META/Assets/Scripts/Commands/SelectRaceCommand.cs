using Happy.Messages;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;

namespace Crashers
{
	/// <summary>
	/// Tells the Server which one of the available races you've selected.
	/// Provide the 'ZoneId' and 'RaceId' of the race.
	/// </summary>
	public class SelectRaceCommand : GameSparksEventCommand<SelectRaceMsg>
	{
		const string LOG_TAG = "SelectRaceCommand";
		const string EventCode = "SelectRace";

		/// <summary>
		/// A race counts as multiplayer only when LocationId equals this exactly, using ordinal,
		/// case-sensitive comparison.
		/// </summary>
		const string MULTIPLAYER_LOCATION_ID = "MultiplayerLocation";
		
		IHappyMessengerHub MessageHub;
		UserAccount UserAccount;
		IBalanceDataProvider BalanceDataProvider;
		
		string LocationId;
		OpponentData OpponentData;
		bool IsMultiplayer;

		public SelectRaceCommand( IHappyMessengerHub messageHub, UserAccount userAccount, IBalanceDataProvider balanceDataProvider ) : base( LOG_TAG, EventCode )
		{
			MessageHub = messageHub;
			UserAccount = userAccount;
			BalanceDataProvider = balanceDataProvider;
		}

		protected override void PrepareRequest( LogEventRequest request, SelectRaceMsg msg )
		{
			// Durable, so the GameSparks SDK keeps and resends the request if the connection
			// drops.
			request.SetDurable( true );

			request.SetEventAttribute( "LocationId", msg.LocationId );
			request.SetEventAttribute( "ZoneId", msg.ZoneId );
			request.SetEventAttribute( "RaceId", msg.RaceId );
			request.SetEventAttribute( "OpponentIndex", msg.MPOpponentIndex );
			request.SetEventAttribute( "UseDynamicGrinder", 2 ); // Default to Dynamic Grinders from 1.9.1k onwards
			request.SetEventAttribute( "CarId", msg.CarId );
			request.SetEventAttribute( "WeightClass", msg.WeightClass.ToString() );

			// Note which location we're entering, so can handle...
			// -MP races, which don't exist on server - shouldn't try to adjust current user location
			LocationId = msg.LocationId;
			OpponentData = msg.OpponentData;
			IsMultiplayer = msg.LocationId == MULTIPLAYER_LOCATION_ID;
		}

		/// <summary>
		/// Unlike the session-based commands, errors here never end the session.
		/// </summary>
		protected override void HandleErrorResponse( LogEventResponse response )
		{
			// Let any listeners know that this request has failed
			MessageHub.Publish( new SelectRaceMsg.Failure( this ) );
			
			//Notify any listeners that UI data or something have changed here
			UserAccount.TriggerChangeMessage();
		}
		
		protected override void HandleSuccessResponse( LogEventResponse response )
		{
			// Reference the selected race by its ZoneId and RaceId
			string raceId = response.ScriptData.GetString( "RaceId" );
			
			// Get the loaded grinder data so (at the moment) 
			// we can show a pop up window on the client
			GSData grinderData = response.ScriptData.GetGSData( "GrinderData" );
		
			// Update the local zone/race details to reflect the server
			if ( IsMultiplayer )
			{
				// Uses the opponent data captured when the request was prepared, not data from the
				// response.
				UserAccount.SelectMultiplayerRaceSuccess( raceId, LocationId, OpponentData );
			} else
			{
				UserAccount.SelectRaceSuccess( raceId, LocationId );
			}

			// Let any listeners know that this request has completed successfully.
			// This is helpful for listeners that need to decide when to respond to things
			MessageHub.Publish( new SelectRaceMsg.Success( this, grinderData ) );
		}
		
		public static void _ForceAoT()
		{
			CommandDispatcher dispatcher = null;
			dispatcher.RegisterCommand<SelectRaceMsg>();
			CommandFactory factory = null;
			factory.Create<SelectRaceMsg>();
		}
		
		public static void RegisterWithDispatcher( ICommandDispatcher dispatcher )
		{
			dispatcher.RegisterCommand<SelectRaceMsg>();
		}
	}
}
