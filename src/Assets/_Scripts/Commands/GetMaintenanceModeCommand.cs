/*
 * Asks the GameSparks GetMaintenanceMode event whether the game is in maintenance and publishes
 * the answer. The success handler publishes GetMaintenanceModeMsg.Success with the flag and the
 * MaintenanceMessage data, and error responses publish Failure. The injected UserAccount is
 * accepted but not stored.
 */
using GameSparks.Core;
using Zenject;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Crashers.Messages;
using Happy.Messages;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace Crashers
{
    public class GetMaintenanceModeCommand : GameSparksEventCommand<GetMaintenanceModeMsg>
    {
        private const string LOG_TAG = "GetMaintenanceModeCommand";
        private const string EVENT_CODE = "GetMaintenanceMode";

        IHappyMessengerHub MessageHub;

        public GetMaintenanceModeCommand(IHappyMessengerHub messageHub, UserAccount userAccount)
            : base(LOG_TAG, EVENT_CODE)
        {
            this.MessageHub = messageHub;
        }

        protected override void PrepareRequest(LogEventRequest request, GetMaintenanceModeMsg message) 
        {
        }
        
        protected override void HandleErrorResponse(LogEventResponse response) 
        {
            this.MessageHub.Publish(new GetMaintenanceModeMsg.Failure(this));
        }

        protected override void HandleSuccessResponse(LogEventResponse response) 
        {
            var maintenanceObj = response.ScriptData.GetBoolean("Maintenance");
            // If the Maintenance key is absent, nothing is published at all, so a caller waiting
            // for Success or Failure receives neither.
            if (maintenanceObj != null) {
                // The message data is passed on as read; it may be null when the server sends no
                // MaintenanceMessage.
                var messageObj = response.ScriptData.GetGSData("MaintenanceMessage");
                
                this.MessageHub.Publish(new GetMaintenanceModeMsg.Success(this, maintenanceObj.Value, messageObj));
            }
        }

        public static void _ForceAoT()
        {
            // Commands
            CommandDispatcher dispatcher = null;
            dispatcher.RegisterCommand<LogFunnelMsg>();

            // Signals
            CommandFactory commandFactory = null;
            commandFactory.Create<LogFunnelMsg>();
        }

        public static void RegisterWithDispatcher(ICommandDispatcher dispatcher)
        {
            dispatcher.RegisterCommand<GetMaintenanceModeMsg>();
        }
    }
}
