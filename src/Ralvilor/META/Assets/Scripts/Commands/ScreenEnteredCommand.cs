/*
 * Tells the server which screen the player entered, sending the screen id with the current session
 * id, and publishes Success or Failure. The response content is ignored. An error whose locaId is
 * SESSION EXPIRED ends the session right after the Failure message goes out.
 */
using Happy.Messages;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace Crashers
{
	/// <summary>
	/// This command tells the server which screen the user has entered.
	/// </summary>
	public class ScreenEnteredCommand : GameSparksEventCommand<ScreenEnteredMsg>
	{
		const string LOG_TAG = "ScreenEnteredCommand";
		const string EVENT_CODE = "EnterScreen";
		IHappyMessengerHub MessageHub;

		public ScreenEnteredCommand( IHappyMessengerHub messageHub ): base( LOG_TAG, EVENT_CODE )
		{
			MessageHub = messageHub;
		}
		
		protected override void PrepareRequest( LogEventRequest request,
		                                       ScreenEnteredMsg message )
		{
			request.SetEventAttribute( "EnteredScreenId", message.EnteredScreenId );
			request.SetEventAttribute( "SessionId", UserAccount.SessionId );
		}

		protected override void HandleErrorResponse( LogEventResponse response )
		{
			MessageHub.Publish( new ScreenEnteredMsg.Failure( this ) );
			
			// Any other error only publishes Failure; the comparison is exact, so a locaId with
			// different casing does not end the session.
			if( response.Errors.GetString( "locaId" ) == "SESSION EXPIRED" )
			{
				SessionEnder.EndSession();
			}
		}
		
		protected override void HandleSuccessResponse( LogEventResponse response )
		{
			MessageHub.Publish( new ScreenEnteredMsg.Success( this ) );
		}
		
		public static void _ForceAoT()
		{
			CommandDispatcher dispatcher = null;
			dispatcher.RegisterCommand<ScreenEnteredMsg>();
			CommandFactory factory = null;
			factory.Create<ScreenEnteredMsg>();
		}
		
		public static void RegisterWithDispatcher( ICommandDispatcher dispatcher )
		{
			dispatcher.RegisterCommand<ScreenEnteredMsg>();
		}
	}
}
