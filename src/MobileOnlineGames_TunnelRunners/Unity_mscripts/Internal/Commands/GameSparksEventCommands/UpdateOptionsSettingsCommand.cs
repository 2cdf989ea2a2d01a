#if FEEDBACK_LOG_ENABLED
#define FEEDBACK_LOG_ENABLED
#endif

#if FEEDBACK_WARNING_ENABLED
#define FEEDBACK_WARNING_ENABLED
#endif


using GameSparks.Api.Requests;
using UnityEngine;
using Happy.Messages;

namespace Crashers
{	
	public class UpdateOptionsSettingsCommand : GameSparksEventCommand<UpdateOptionsSettingsMsg>
	{
		private const string LOG_TAG = "UpdateOptionsSettingsCommand";
    	private const string EVENT_CODE = "UpdateOptionsSettings";
        
        private IHappyMessengerHub MessengerHub;
    	        
		public UpdateOptionsSettingsCommand(IHappyMessengerHub msgHub, UserAccount account)
			: base(LOG_TAG, EVENT_CODE)
		{		
			MessengerHub = msgHub;
		}
		
		protected override void PrepareRequest(GameSparks.Api.Requests.LogEventRequest request, UpdateOptionsSettingsMsg message)
		{
			request.SetEventAttribute("Music", message.OptionsSettings.Music ? 1 : 0);
			request.SetEventAttribute("SoundEffects", message.OptionsSettings.SoundEffects ? 1 : 0);
			request.SetEventAttribute("Everyplay", message.OptionsSettings.Everyplay ? 1 : 0);
			request.SetEventAttribute("Notifications", message.OptionsSettings.Notifications ? 1 : 0);
			request.SetEventAttribute("AutoLaneCentre", message.OptionsSettings.AutoLaneCentre ? 1 : 0);
		}
		
		protected override void HandleErrorResponse(GameSparks.Api.Responses.LogEventResponse response)
		{
			MessengerHub.Publish(new UpdateOptionsSettingsMsg.Failure(this));
		}
		
		protected override void HandleSuccessResponse(GameSparks.Api.Responses.LogEventResponse response)
		{
			MessengerHub.Publish(new UpdateOptionsSettingsMsg.Success(this));
		}
		

		public static new void _ForceAoT()
		{
			CommandDispatcher dis = null;
			dis.RegisterCommand<UpdateOptionsSettingsMsg>();
			CommandFactory fac = null;
            fac.Create<UpdateOptionsSettingsMsg>();
		}

		public static new void RegisterWithDispatcher(ICommandDispatcher dispatcher)
		{
		    dispatcher.RegisterCommand<UpdateOptionsSettingsMsg>();
		}
	}
}
