/*
 * Sends a PersistentUnlock log event carrying an unlock id and a change type, then applies the
 * server's answer to the local unlock system. PrepareRequest writes the two attributes. On success
 * the handler reads UnlockID and Type back from the response's script data and parses both as enum
 * names. It sets the unlock to UnlockedOld for PERSISTENT or to Locked for any other type, then
 * publishes Success. An error response only publishes Failure and leaves the unlock system
 * untouched.
 */
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using Happy.Messages;
using System;

namespace Crashers.Commands
{
    public class ChangePersistentUnlockCommand : GameSparksEventCommand<ChangePersistentUnlockMsg>
    {
        private const string LOG_TAG = "SetPersistentUnlockCommand";
        private const string EVENT_CODE = "PersistentUnlock";
        private IHappyMessengerHub MessengerHub;
        /// <summary>
        /// Written to only in HandleSuccessResponse, so the server's reply, not the outgoing
        /// message, decides which unlock changes and to what state.
        /// </summary>
        private IUnlockSystem<UnlockId> UnlockSystem;

        public ChangePersistentUnlockCommand(IHappyMessengerHub messengerHub, IUnlockSystem<UnlockId> unlockSystem) 
            : base(LOG_TAG, EVENT_CODE)
        {
            MessengerHub = messengerHub;
            UnlockSystem = unlockSystem;
        }

        protected override void PrepareRequest(LogEventRequest request, ChangePersistentUnlockMsg message)
        {
            request.SetEventAttribute("UnlockID", message.UnlockId);
            // The change type goes out as its enum name, which is the same form
            // HandleSuccessResponse parses when it comes back.
            request.SetEventAttribute("Type", message.Type.ToString());
        }

        protected override void HandleErrorResponse(LogEventResponse response)
        {
            MessengerHub.Publish<ChangePersistentUnlockMsg.Failure>(new ChangePersistentUnlockMsg.Failure(this));
        }

        protected override void HandleSuccessResponse(LogEventResponse response)
        {
            string unlockIdString = response.ScriptData.GetString("UnlockID");
            string changeTypeString = response.ScriptData.GetString("Type");

            // The passed in string is actually the enumerator's name.
            UnlockId unlockId = (UnlockId)Enum.Parse(typeof(UnlockId), unlockIdString);
            // Enum.Parse throws if either string is not a defined name; in that case no unlock
            // state is set and neither Success nor Failure is published here.
            var changeType = (ChangePersistentUnlockMsg.PersistentUnlockChangeType)Enum.Parse(typeof(ChangePersistentUnlockMsg.PersistentUnlockChangeType), changeTypeString);

            // Example: Type "PERSISTENT" sets UnlockedOld, while every other defined change type
            // falls through to Locked.
            if (changeType == ChangePersistentUnlockMsg.PersistentUnlockChangeType.PERSISTENT)
            {
                UnlockSystem.SetUnlockState(unlockId, UnlockState.UnlockedOld);
            }
            else
            {
                UnlockSystem.SetUnlockState(unlockId, UnlockState.Locked);
            }

            // Success carries the raw UnlockID string from the response rather than the parsed
            // enum value.
            MessengerHub.Publish<ChangePersistentUnlockMsg.Success>(new ChangePersistentUnlockMsg.Success(this, unlockIdString));
        }

        public static void _ForceAoT()
        {
            CommandDispatcher commandDispatcher = null;
            commandDispatcher.RegisterCommand<ChangePersistentUnlockMsg>();
            CommandFactory commandFactory = null;
            commandFactory.Create<ChangePersistentUnlockMsg>();
        }

        public static void RegisterWithDispatcher(ICommandDispatcher dispatcher)
        {
            // Registers ChangePersistentUnlockMsg with the supplied dispatcher; no reference to
            // the dispatcher is kept.
            dispatcher.RegisterCommand<ChangePersistentUnlockMsg>();
        }
    }
}
