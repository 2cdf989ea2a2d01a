#if FEEDBACK_LOG_ENABLED
#define FEEDBACK_LOG_ENABLED
#endif

#if FEEDBACK_WARNING_ENABLED
#define FEEDBACK_WARNING_ENABLED
#endif

#region

using GameSparks.Api.Responses;
using GameSparks.Api.Requests;
using Crashers.GameStates.Menu;
using Happy.Messages;

#endregion

namespace Crashers
{	
	public class SetLadderProgressCommand : GameSparksEventCommand<SetLadderProgressMsg>
	{
		private const string LOG_TAG = "SetLadderProgressCommand";
		private const string EVENT_CODE = "SetLadderProgress";
		
		private IHappyMessengerHub MessengerHub;
		private UserAccount UserAccount;
		
		public SetLadderProgressCommand(IHappyMessengerHub messengerHub, UserAccount userAccount)
			: base(LOG_TAG, EVENT_CODE)
		{		
			MessengerHub = messengerHub;
			
			UserAccount = userAccount;
		}
		
		protected override void PrepareRequest(GameSparks.Api.Requests.LogEventRequest request, SetLadderProgressMsg message)
		{
			ArenaLoadingState.LastMultiplayerData = null;
			//Set parameters for GS request. 
			
			request.SetEventAttribute("WeightClass", message.LadderId);
			request.SetEventAttribute("NewProgress", message.SetValue);
		}
		
		protected override void HandleErrorResponse(LogEventResponse response)
		{
			MessengerHub.Publish(new SetLadderProgressMsg.Failure(this));
		}
		
		protected override void HandleSuccessResponse(LogEventResponse response)
		{			
			int ladderProgress = response.ScriptData.GetInt("LadderProgress").Value;
			SetLadderProgress(ladderProgress);
			
			UserAccount.TriggerChangeMessage();
			
			MessengerHub.Publish(new SetLadderProgressMsg.Success(this, ladderProgress));
		}

		private void SetLadderProgress(int ladderProgress)
		{
			UserAccount.SetCurrentLadderProgress(ladderProgress);
		}
		
		public static new void _ForceAoT()
		{
			CommandDispatcher dis = null;
			dis.RegisterCommand<SetLadderProgressMsg>();
			CommandFactory fac = null;
			fac.Create<SetLadderProgressMsg>();
		}

		public static new void RegisterWithDispatcher(ICommandDispatcher dispatcher)
		{
		    dispatcher.RegisterCommand<SetLadderProgressMsg>();
		}
	}
}
