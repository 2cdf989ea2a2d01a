/*
 * Sends the player's chosen car and weight class to the server as a logged event, then copies the
 * server's answer into the shared UserAccount. PrepareRequest fills the request from the
 * SelectCarMsg. On success the returned car record is stored as owned and selected, the account
 * announces its change, and a Success message carries the new CarConfig. On error a Failure is
 * published, and an expired session is also ended.
 */
using Happy.Messages;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using Happy.Utils;

namespace Crashers.Commands
{
	/// <summary>
	/// Tells the Server which car the player now wants to use.
	/// </summary>
	public class SelectCarCommand : GameSparksEventCommand<SelectCarMsg>
	{
		const string LOG_TAG = "SelectCarCommand";
		const string EVENT_CODE = "SelectCar";

		IHappyMessengerHub MessengerHub;
		IBalanceDataProvider BalanceDataProvider;
		UserAccount UserAccount;
		IUnlockSystem<UnlockId> UnlockSystem;

		public SelectCarCommand( IHappyMessengerHub messengerHub, IBalanceDataProvider balanceDataProvider, UserAccount userAccount, IUnlockSystem<UnlockId> unlockSystem ): base( LOG_TAG, EVENT_CODE )
		{
			MessengerHub = messengerHub;
			UserAccount = userAccount;
			BalanceDataProvider = balanceDataProvider;
			UnlockSystem = unlockSystem;
		}
		
		protected override void PrepareRequest( LogEventRequest request,
		                                       SelectCarMsg message )
		{
			// Marked durable, so the GameSparks SDK keeps the request and resends it rather than
			// dropping it when it cannot be sent at once.
			request.SetDurable( true );
			request.SetEventAttribute( "CarId", message.CarId );
			request.SetEventAttribute( "WeightClass", message.WeightClass.ToString() );
			request.SetEventAttribute( "SessionId", UserAccount.SessionId );
		}

		protected override void HandleErrorResponse( LogEventResponse response )
		{
			MessengerHub.Publish( new SelectCarMsg.Failure( this ) );
			
			// Failure is published first; only an error whose locaId is exactly SESSION EXPIRED
			// also ends the session.
			if( response.Errors.GetString( "locaId" ) == "SESSION EXPIRED" )
			{
				SessionEnder.EndSession();
			}
		}

		protected override void HandleSuccessResponse( LogEventResponse response )
		{
			string carConfigJson = response.ScriptData.GetGSData( "Car" ).JSON;
			CarConfigValues config = carConfigJson.ToObject<CarConfigValues>();

			CarConfig carConfig = new CarConfig( config, this.BalanceDataProvider, UnlockSystem, UserAccount );

			// The indexer assignment adds the car, or replaces an entry with the same CarId, and
			// the chosen car becomes the selection only for its own weight class.
			UserAccount.OwnedCars[carConfig.CarId] = config;
			UserAccount.SelectedCars[carConfig.WeightClass] = carConfig.CarId;
			UserAccount.SetWeightClass( carConfig.WeightClass );
			UserAccount.CurrentZoneId = carConfig.WeightClass.ToString();

			//Notify the check system as their is a chance that these values should trigger new unlocks
			UserAccount.TriggerChangeMessage();

			MessengerHub.Publish( new SelectCarMsg.Success( this, carConfig, carConfig.WeightClass ) );
		}
		
		public static void _ForceAoT()
		{
			CommandDispatcher dispatcher = null;
			dispatcher.RegisterCommand<SelectCarMsg>();
			CommandFactory factory = null;
			factory.Create<SelectCarMsg>();
		}
		
		public static void RegisterWithDispatcher( ICommandDispatcher dispatcher )
		{
			dispatcher.RegisterCommand<SelectCarMsg>();
		}
	}
}
