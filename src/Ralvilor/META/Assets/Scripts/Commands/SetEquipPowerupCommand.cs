/*
 * Sends the player's powerup equip configuration to the server as a JSON event attribute and
 * publishes Success or Failure. Neither handler reads the response or changes UserAccount, and no
 * session id or expired-session handling is involved.
 */
using Happy.Messages;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;
using Happy.Utils;

namespace Crashers
{
	public class SetEquipPowerupCommand : GameSparksEventCommand<SetEquipPowerMsg>
	{
		const string LOG_TAG = "SetEquipPowerupCommand";
		const string EVENT_CODE = "SetEquipPowerUp";
		IHappyMessengerHub MessageHub;
		UserAccount UserAccount;
		
		public SetEquipPowerupCommand( IHappyMessengerHub messageHub, UserAccount userAccount ) : base( LOG_TAG, EVENT_CODE )
		{
			UserAccount = userAccount;
			MessageHub = messageHub;
		}
		
		protected override void PrepareRequest( LogEventRequest request, SetEquipPowerMsg message )
		{
			// The whole EquipConfig travels as one JSON string attribute, so the server receives
			// the full configuration each time rather than only what changed.
			request.SetEventAttribute( "EquipConfig", message.EquipConfig.ToJson() );
		}
		
		protected override void HandleErrorResponse( LogEventResponse response )
		{
			MessageHub.Publish( new SetEquipPowerMsg.Failure( this ) );
		}
		
		protected override void HandleSuccessResponse( LogEventResponse response )
		{
			MessageHub.Publish( new SetEquipPowerMsg.Success( this ) );
		}
		
		public static void _ForceAoT()
		{
			CommandDispatcher dispatcher = null;
			dispatcher.RegisterCommand<SetEquipPowerMsg>();
			CommandFactory factory = null;
			factory.Create<SetEquipPowerMsg>();
		}
		
		public static void RegisterWithDispatcher( ICommandDispatcher dispatcher )
		{
			dispatcher.RegisterCommand<SetEquipPowerMsg>();
		}
	}
}
