/*
 * Reports to the server that a notification arrived and whether the player clicked it, then
 * publishes Success or Failure for listeners. Nothing in the response is read. An error whose
 * locaId is SESSION EXPIRED also ends the session, after the Failure is published.
 */
using Happy.Messages;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace Crashers
{
	/// <summary>
	/// This command tells the server that a notification was received and if it was
	/// clicked or not
	/// </summary>
	public class NotificationReceivedCommand : GameSparksEventCommand<NotificationReceivedMsg>
	{
		const string LOG_TAG = "NotificationReceivedCommand";
		const string EVENT_CODE = "NotificationReceived";
		IHappyMessengerHub MessageHub;

		public NotificationReceivedCommand( IHappyMessengerHub messageHub ): base( LOG_TAG, EVENT_CODE )
		{
			MessageHub = messageHub;
		}
		
		protected override void PrepareRequest( LogEventRequest request,
		                                       NotificationReceivedMsg message )
		{
			request.SetEventAttribute( "NotificationID", message.NotificationID );
			// Clicked is sent as the text from bool.ToString, so the server receives "True" or
			// "False", not a boolean.
			request.SetEventAttribute( "Clicked", message.Clicked.ToString() );
			// The session id is read from UserAccount.SessionId at the moment the request is
			// prepared.
			request.SetEventAttribute( "SessionId", UserAccount.SessionId );
		}

		protected override void HandleErrorResponse( LogEventResponse response )
		{
			MessageHub.Publish( new NotificationReceivedMsg.Failure( this ) );
			
			if( response.Errors.GetString( "locaId" ) == "SESSION EXPIRED" )
			{
				SessionEnder.EndSession();
			}
		}
		
		protected override void HandleSuccessResponse( LogEventResponse response )
		{
			MessageHub.Publish( new NotificationReceivedMsg.Success( this ) );
		}
		
		public static void _ForceAoT()
		{
			CommandDispatcher dispatcher = null;
			dispatcher.RegisterCommand<NotificationReceivedMsg>();
			CommandFactory factory = null;
			factory.Create<NotificationReceivedMsg>();
		}
		
		public static void RegisterWithDispatcher( ICommandDispatcher dispatcher )
		{
			dispatcher.RegisterCommand<NotificationReceivedMsg>();
		}
	}
}
