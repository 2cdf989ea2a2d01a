/*
 * Asks the server for the asset bundle URL that matches the OS named in the message, and publishes
 * that URL in a Success message. The URL is read from the response's AssetBundleUrl script data
 * and passed on without checks. Errors only publish Failure, with no session handling, and no
 * session id is sent.
 */
using Happy.Messages;
using Happy.Utils;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace Crashers
{
	/// <summary>
	/// Requests the URL for the platform specific asset bundle
	/// </summary>
	public class RequestAssetBundlesUrlCommand : GameSparksEventCommand<RequestAssetBundlesUrlMsg>
	{
		const string LOG_TAG = "RequestAssetBundlesUrlCommand";
		const string EventCode = "AssetBundleUrlRequest";
		
		IHappyMessengerHub MessageHub;
		
		public RequestAssetBundlesUrlCommand( IHappyMessengerHub messageHub ) : base( LOG_TAG, EventCode )
		{
			MessageHub = messageHub;
		}
		
		protected override void HandleErrorResponse( LogEventResponse response )
		{
			MessageHub.Publish( new RequestAssetBundlesUrlMsg.Failure( this ) );
		}
		
		protected override void HandleSuccessResponse( LogEventResponse response )
		{
			// Taken as read from script data, so whatever GetString yields for a missing key
			// reaches listeners unchanged.
			string url = response.ScriptData.GetString( "AssetBundleUrl" );
		
			MessageHub.Publish( new RequestAssetBundlesUrlMsg.Success( this, url ) );
		}
		
		protected override void PrepareRequest( LogEventRequest request, RequestAssetBundlesUrlMsg message )
		{
			request.SetEventAttribute( "OS", message.OS );
		}
		
		public static void _ForceAoT()
		{
			CommandDispatcher dispatcher = null;
			dispatcher.RegisterCommand<RequestAssetBundlesUrlMsg>();
			CommandFactory factory = null;
			factory.Create<RequestAssetBundlesUrlMsg>();
		}
		
		public static void RegisterWithDispatcher( ICommandDispatcher dispatcher )
		{
			dispatcher.RegisterCommand<RequestAssetBundlesUrlMsg>();
		}
	}
}
