#if FEEDBACK_LOG_ENABLED
#define FEEDBACK_LOG_ENABLED
#endif

#if FEEDBACK_WARNING_ENABLED
#define FEEDBACK_WARNING_ENABLED
#endif

using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using Zenject;
using Happy.Messages;

namespace Crashers.Commands
{
    internal class SocialDisconnectCommand : ICommandFinder,
		ICommand<SocialDisconnectMsg>
    {
        private const string LOG_TAG = "SocialDisconnectCommand";
        private const string EVENT_CODE = "SocialDisconnect";
        
        [Inject]
        private IHappyMessengerHub MessengerHub;
                
        public SocialDisconnectCommand()
        {
        }

        public void Execute(SocialDisconnectMsg message)
        {
            var request = new SocialDisconnectRequest();
            request.SetSystemId(message.socialCode);
            request.Send(HandleResponse);
        }
        
        private void HandleResponse(SocialDisconnectResponse response)
        {
            if (response.HasErrors)
            {
                MessengerHub.Publish(new SocialDisconnectMsg.Failure(this));
            }
            else
            {
                MessengerHub.Publish(new SocialDisconnectMsg.Success(this));
            }
        }
        
        public static new void RegisterWithDispatcher(ICommandDispatcher dispatcher)
        {
		    dispatcher.RegisterCommand<SocialDisconnectMsg>();
		}


		public static new void _ForceAoT()
		{
			CommandDispatcher dis = null;
			dis.RegisterCommand<SocialDisconnectMsg>();
            CommandFactory fac = null;
            fac.Create<SocialDisconnectMsg>();
		}

		
    }
}
