/*
 * Exchanges a material through the "ExchangeMaterials" event, sending only ExchangedMaterialId. On
 * success it replaces the account's materials from the reply, applies any unlocks, fires the
 * account change message and publishes Success with the new materials. Errors publish Failure.
 */
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;
using Happy.Messages;
using Happy.Utils;
using Zenject;
using Crashers;
using System.Collections.Generic;
using System;

namespace Crashers
{
	public class ExchangeMaterialsCommand : GameSparksEventCommand<ExchangeMaterialsMsg>
	{
		private const string LOG_TAG = "GiveMaterialsCommand";

		// remote command event
		private const string EventCode = "ExchangeMaterials";
		
		// commands
		private IHappyMessengerHub MessengerHub;
		
		// models
		private UserAccount UserAccount;

		public ExchangeMaterialsCommand( IHappyMessengerHub messengerHub, UserAccount userAccount ) : base( LOG_TAG, EventCode )
		{
			this.MessengerHub = messengerHub;
			this.UserAccount = userAccount;
		}

		protected override void PrepareRequest( LogEventRequest request, ExchangeMaterialsMsg message )
		{
			request.SetEventAttribute( "ExchangedMaterialId", message.ExchangedMaterialId );
		}

		protected override void HandleErrorResponse( LogEventResponse response )
		{		
			MessengerHub.Publish( new ExchangeMaterialsMsg.Failure( this ) );
		}

		protected override void HandleSuccessResponse( LogEventResponse response )
		{
			// Materials and unlocks are written before the change trigger and the Success message,
			// so both of them see the updated values.
			UserAccount.Materials = GetMaterialsFromResponse( response );
			GetUnlocksFromResponse( response );
			UserAccount.TriggerChangeMessage();

			MessengerHub.Publish( new ExchangeMaterialsMsg.Success( this, UserAccount.Materials ) );
		}

		/// <summary>
		/// This applies the unlocks directly instead of returning them. They are replaced only when
		/// the reply has an Unlocks key, and each string must match an UnlockId name or Enum.Parse
		/// throws.
		/// </summary>
		private void GetUnlocksFromResponse( LogEventResponse response )
		{
			if(response.ScriptData.ContainsKey("Unlocks"))
			{
				var unlocks = response.ScriptData.GetStringList("Unlocks").ConvertAll( s => (UnlockId)Enum.Parse( typeof( UnlockId ), s )); 
				UserAccount.SetUnlocks(unlocks);
			}
		}

		/// <summary>
		/// The Materials key must exist; its name-to-count pairs are converted into MaterialData by
		/// UserAccount.
		/// </summary>
		private Dictionary<string, MaterialData> GetMaterialsFromResponse(LogEventResponse response)
		{
			// convert the dictionary into the material data until that is new data is synced
			var materialsData = response.ScriptData.GetGSData("Materials").JSON;
			var newRawMaterials = JsonUtils.ToObject<Dictionary<String, Int32>>(materialsData);

			// Convert to rich material data
			return UserAccount.ConvertRawMaterialsToMaterialData( newRawMaterials );
		}

		public static void _ForceAoT() 
		{ 
			CommandDispatcher commandDispatcher = null;
			commandDispatcher.RegisterCommand< ExchangeMaterialsMsg >();
			CommandFactory factory = null;
			factory.Create<ExchangeMaterialsMsg>();
		}

		public static void RegisterWithDispatcher( ICommandDispatcher dispatcher )
		{
			dispatcher.RegisterCommand< ExchangeMaterialsMsg >();
		}
	}
}
