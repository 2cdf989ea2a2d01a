/*
 * Fetches multiplayer ladder data for the player's current zone, then moves the arena machine to
 * its overview. A static cache keeps the last success together with its zone and time. Re-entering
 * within five minutes in the same zone replays the cached message instead of sending a request.
 * Co_Enter brackets the fetch with ArenaLoadingStateChangedMsg set to false, then true. On failure
 * the zone-map machine is sent to zone selection.
 */
namespace Crashers.GameStates.Menu
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using Foundation;
    using Happy.Coroutines;
    using Happy.Feedback_;
    using Happy.Messages;
    using UnityEngine;

    public class ArenaLoadingState : IGameState<ArenaStateId>
    {
        private const string LOADER_ID = "State://Menu/Arena/Loading";
        private const string LOG_TAG = "ArenaLoadingState";

        private GameSparksUtil GSUtil;
        private UserAccount UserAccount;
        private IHappyMessengerHub MessageHub;        
        /// <summary>
        /// Shared by all instances. It is cleared before every fresh request, so a failed request
        /// leaves no earlier data to replay.
        /// </summary>
        public static GetMultiplayerLadderDataMsg.Success LastMultiplayerData;
        private static string LastMultiplayerDataZone;
        private static DateTime TimeOfLastMultiplayerData;

        public ArenaLoadingState(GameSparksUtil gsUtil, UserAccount userAccount, IHappyMessengerHub messageHub)
        {
            GSUtil = gsUtil;
            UserAccount = userAccount;
            MessageHub = messageHub;
        }

        public ArenaStateId Id
        {
            get { return ArenaStateId.Loading; }
        }

        public string LoaderId
        {
            get { return LOADER_ID; }
        }

        public string ForcedScreenOrderId { get; private set; }

        public Task
        Load()
        {
            return Task.EmptyTask;
        }


        /// <summary>
        /// Stores the message, the UTC time and the zone it was requested for, then navigates to
        /// the overview.
        /// </summary>
        private void HandleSuccess(GetMultiplayerLadderDataMsg.Success msg)
        {
            LastMultiplayerData = msg;
            TimeOfLastMultiplayerData = DateTime.UtcNow;
            LastMultiplayerDataZone = UserAccount.CurrentZoneId;
            MessageHub.Publish(new GotoGSMState<ArenaStateId>(this, ArenaStateId.Overview, true, false));
        }

        private void HandleFailure(GetMultiplayerLadderDataMsg.Failure msg)
        {
            Feedback.Log(LOG_TAG, "Failed to load multiplayer data!");
            MessageHub.Publish(new GotoGSMState<ZonemapStateId>(this, ZonemapStateId.ZoneSelect, false, false));
        }

        public Task
        Enter(ArenaStateId oldStateId)
        {
            return Task.StartCoroutineAsTask(Co_Enter(), string.Empty);
        }

        private IEnumerator
        Co_Enter()
        {
            
            MessageHub.Publish(new ArenaLoadingStateChangedMsg(this, false));
            yield return GetMultiplayerDataFromGameSparks();
            MessageHub.Publish(new ArenaLoadingStateChangedMsg(this, true));
        }

        private IEnumerator 
        Co_UseOldGameSparksMessage()
        {
            // Waits half a second, navigates, and then publishes the cached Success message again,
            // so the message follows the overview request.
            yield return new WaitForSeconds(0.5f);
            MessageHub.Publish(new GotoGSMState<ArenaStateId>(this, ArenaStateId.Overview, true, false));
            MessageHub.Publish(LastMultiplayerData);
            yield return null;
        }

        private Happy.Coroutines.Coroutine
        GetMultiplayerDataFromGameSparks()
        {
            
            if (LastMultiplayerData != null)
            {
                // For example, with data cached for zone A, re-entering 3 minutes later in zone A
                // replays it. Re-entering 6 minutes later, or 3 minutes later in zone B, sends a
                // new request.
                if ((DateTime.UtcNow - TimeOfLastMultiplayerData).TotalMinutes < 5 && LastMultiplayerDataZone == UserAccount.CurrentZoneId)
                {
                    return TaskManager.StartRoutine(Co_UseOldGameSparksMessage(), string.Empty);
                }
            }
            LastMultiplayerData = null;
            return TaskManager.StartRoutine(GSUtil.Co_PublishMessageAndAwaitResponse<GetMultiplayerLadderDataMsg, GetMultiplayerLadderDataMsg.Success, GetMultiplayerLadderDataMsg.Failure>
                    (new GetMultiplayerLadderDataMsg(this, UserAccount.CurrentZoneId),
                        HandleSuccess,
                        HandleFailure
                    ),
                string.Empty);
        }

        public void
        EnterComplete()
        {
        }

        public Task Leave()
        {
            return Task.EmptyTask;
        }

        public void Exit()
        {
        }

        public void Pause()
        {
        }

        public void Resume()
        {
        }
    }
}
