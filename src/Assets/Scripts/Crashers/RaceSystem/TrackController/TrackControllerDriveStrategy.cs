/*
 * Watches the player's car during the drive phase and asks the race state machine to enter the
 * crash state once the car's front passes the track's crash trigger. Before that, or at the latest
 * together with it, it publishes a PrepareEnterCrashStateMessage. Both messages go through the
 * messenger hub, and each is guarded by its own flag.
 */
using Happy.Messages;

namespace Crashers
{
    public class TrackControllerDriveStrategy : ITrackControllerStrategy
    {
        #region fields pr
        private TrackModel TrackModel;

        private ICarModel_Writeable PlayerCarModel;

        private bool TriggeredNextState;
        private bool TriggeredPrepareNextState;

        private IHappyMessengerHub MessageHub;
        private IEveryplayHandler EveryplayHandler;
        #endregion fields ppr

        #region constructors ppr
        public TrackControllerDriveStrategy (
            TrackModel trackModel,
            ICarModel_Writeable playerCarModel,
            IHappyMessengerHub messageHub,
            IEveryplayHandler everyplayHandöer)
        {
            TrackModel = trackModel;
            PlayerCarModel = playerCarModel;
            MessageHub = messageHub;
            EveryplayHandler = everyplayHandöer;
        }
        #endregion constructors ppr

        #region properties ppr
        public RaceStateId Id { get { return RaceStateId.Drive; } }
        #endregion properties ppr

        #region public methods ppr
        /// <summary>
        /// Re-arms the crash trigger; the prepare flag is not reset here.
        /// </summary>
        public void Activate ()
        {
            TriggeredNextState = false;
        }

        public void Update (float deltaTime)
        {
            // True once the player's z is no more than 95 units short of the trigger's z, or past
            // it.
            bool isPlayerNextToCrash = PlayerCarModel.Position.z >= TrackModel.TriggerCrashStatePos.z - 95;
            if (!TriggeredNextState)
            {

                UnityEngine.Vector3 triggerCrashStatePos = TrackModel.TriggerCrashStatePos;

                // The product is negative once the front has passed the trigger along the travel
                // direction: trigger 100, front 101 and direction +1 give -1.
                if ((triggerCrashStatePos.z - PlayerCarModel.FrontCenterGlobalPosition.z) * PlayerCarModel.Direction.z < 0)
                {
                    TriggeredNextState = true;
                    MessageHub.Publish<GotoGSMState<RaceStateId>> (new GotoGSMState<RaceStateId>(this, RaceStateId.Crash));
                }
            }

            // Prepare is sent once, either on getting close or, at the latest, together with the
            // crash trigger.
            if ((!TriggeredPrepareNextState && isPlayerNextToCrash) || (TriggeredNextState && !TriggeredPrepareNextState))
            {
                TriggeredPrepareNextState = true;
                MessageHub.Publish<PrepareEnterCrashStateMessage>(new PrepareEnterCrashStateMessage(this));
            }
        }

        /// <summary>
        /// Update must not be called after this, since it dereferences both cleared fields.
        /// </summary>
        public void Deactivate ()
        {
            this.TrackModel = null;
            this.PlayerCarModel = null;
        }
        #endregion
    }

}
