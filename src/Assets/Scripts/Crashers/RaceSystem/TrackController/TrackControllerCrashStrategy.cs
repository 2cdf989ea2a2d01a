/*
 * Runs the race's crash phase. On activation it publishes a CrashMsg with the race results, picks
 * a crash animation by winner, loser and intensity, and reads that crash's slow-motion settings.
 * Each Update then advances a small state machine that ramps Unity's time scale down to a goal
 * speed, holds it, ramps it back to 1 and fires OnSlowMoFinished. One-shot sounds are timed
 * against the estimated seconds until impact. The countdown fields are decremented in place, and
 * nothing resets the sound flags or SendSlowMoFinishedMsg, so one instance serves a single crash.
 */
#define FEEDBACK_LOG_ENABLED

using System.Collections.Generic;
using UnityEngine;
using Happy;
using Happy.Factories;
using Happy.Feedback_;
using Happy.Logic;
using Happy.Messages;
using System.Linq;

namespace Crashers
{
    public class TrackControllerCrashStrategy : ITrackControllerStrategy
    {
        #region fields +++++++++++++++++++++++
        private const string LOG_TAG = "Track://Controller/CrashStrategy";

        private TrackModel TrackModel;
        private UserAccount UserAccount;
        private IHappyMessengerHub MessageHub;
        private ICrashDataProvider CrashDataProvider;
        private IBalanceDataProvider BalanceDataProvider;
        private IAudioController AudioController;

        /// <summary>
        /// One-shot guards for PlaySoundsOnce. Each only ever goes from false to true, so each
        /// sound group plays at most once per instance.
        /// </summary>
        private bool AlreadyPlayedSlowMoSound;
        private bool AlreadyPlayedSpeedUpSound;

        private bool AlreadyPlayedCrashSounds;
        private bool AlreadyPlayedWindowBreak;

        private bool AlreadyPlayedWinAmbience;
        private bool AlreadyPlayedWinAnnouncer;

        /// <summary>
        /// Slow-motion timing copied from the chosen crash in SetupSlowDown. The state methods then
        /// count these down in place, so they hold the remaining time, not the configured values.
        /// </summary>
        private float TimeUntilSlowMoStart;
        private float TimeUntilMainSlowMoReached;
        private float TimeUntiMainSlowMoOver;
        private float TimeUntilReturnToNormalOver;
        private float GoalSlowMoSpeed;

        /// <summary>
        /// Per-second change of Time.timeScale during the ramp down and the ramp up. Each is 0 when
        /// its matching duration is 0, which avoids a division by zero.
        /// </summary>
        private float StartTimeDecrementPerSecond;
        private float StopTimeAccelPerSecond;

        /// <summary>
        /// Seconds until the car's crash point reaches z = 0. It goes negative once that point is
        /// passed and is no longer recomputed, so it then stays frozen. TimeSinceCrash only grows
        /// after that moment.
        /// </summary>
        private float TimeUntilCrash;
        private float TimeSinceCrash;

        private bool UseSlowMo;

        private SlowMoSate SlowMoState;

        private enum SlowMoSate
        {
            WaitForStart,
            Starting,
            InMainSlowMo,
            Stopping,
            Finished
        }

        /// <summary>
        /// Raised at most once, from HandleSlowDown, when the state reaches Finished. It defaults
        /// to an empty delegate, so the call needs no null check.
        /// </summary>
        public System.Action OnSlowMoFinished = () => {};

        private bool SendSlowMoFinishedMsg;
        #endregion
        #region constructor ------------------------------
        public TrackControllerCrashStrategy (
            TrackModel trackModel,
            UserAccount userAccount,
            IHappyMessengerHub messageHub,
            IBalanceDataProvider balanceDataProvider,
            ICrashDataProvider crashDataProvider,
            IAudioController audio)
        {
            this.TrackModel = trackModel;
            this.UserAccount = userAccount;
            this.MessageHub = messageHub;
            this.BalanceDataProvider = balanceDataProvider;
            this.CrashDataProvider = crashDataProvider;
            this.AudioController = audio;
        }
        #endregion ----------------------------------------
        #region properties +++++++++++++++++++++++++++++++++++++
        public bool IsActive { get; private set; }
        public RaceStateId Id { get { return RaceStateId.Crash; } }
        #endregion +++++++++++++++++++++++++++++++++++++

        #region public methods ===================================
        /// <summary>
        /// Order matters here: SelectCrashType chooses the crash on the provider before
        /// SetupSlowDown asks the provider for the chosen crash's slow-motion values.
        /// </summary>
        public void Activate ()
        {
            SendCrashMessage ();

            DynamicCrashValues dynamicCrashvalues = LoadDynamicCrashValues ();

            SelectCrashType (dynamicCrashvalues);

            SetDynamicCrashDataToProvider (dynamicCrashvalues);

            SetupSlowDown ();
        }
        
        private void SendCrashMessage ()
        {
            // for now just nice numbers IF:  winner = winner.Round()
            float winnerIF = Mathf.Round(TrackModel.PlayerCar.Model.ImpactForceTotal);
            float loserIF = TrackModel.EnemyCar.Model.ImpactForceTotal;

            SteamLauncherTiming steamLauncherTiming = TrackModel.SteamLauncherTiming;
            List<GearShiftTiming> gearChangeTimings = TrackModel.ActionMomentHandlerModel.AchievedTimings;
            List<InteractableHitTiming> pedTimings = GetPedTimings ();
            int extraPeds = GetExtraPeds ();
            int equippedPups = TrackModel.PlayerCar.userAccount.EquippedPowerups.Count;
            float maximumIFunique = UserAccount.CurrentRaceOpponentMaximumIF;
			// The daily-quest swerve and gas-pedal counters are read and then zeroed, so each
			// crash reports only what was counted since the last reset.
			int swervesAmount = UserAccount.DailyQuestProgressStorage.SwervesAmount;
            int gasPedalPressed = UserAccount.DailyQuestProgressStorage.GasPedalPressed;
			UserAccount.DailyQuestProgressStorage.SwervesAmount = 0;
			UserAccount.DailyQuestProgressStorage.GasPedalPressed = 0;
            
            //Logic Cheats
            if(RaceCheatData.CurrentRaceCheat != RaceCheatData.CheatType.None)
            {
                // Perfect and Shift_Win put the winner value 10 above the loser value, and Lose
                // puts it 10 below; a loser value of 250 gives 260 or 240. The cheat is then set
                // to ENABLED, which no longer equals None, so this override applies once.
                switch(RaceCheatData.CurrentRaceCheat)
                {
                    case RaceCheatData.CheatType.Perfect:
                    case RaceCheatData.CheatType.Shift_Win:	
                         winnerIF = loserIF + 10;
                         break;
                    
                    case RaceCheatData.CheatType.Lose:	
                         winnerIF = loserIF - 10;
                         break;
                }
                RaceCheatData.CurrentRaceCheat = RaceCheatData.CheatType.ENABLED;
            }
            
            MessageHub.Publish<CrashMsg> (new CrashMsg (
                this,
                winnerIF,
                loserIF,
                steamLauncherTiming,
                gearChangeTimings,
                pedTimings,
                extraPeds,
                maximumIFunique,
				swervesAmount,
                gasPedalPressed,
                equippedPups,
                UserAccount.OwnedCars.Count,
                UserAccount.Unlocks.Count
                ));
        }

        /// <summary>
        /// Collects the hit timing of every Pedestrian interactable, in list order.
        /// </summary>
        private List<InteractableHitTiming> GetPedTimings ()
        {
            return TrackModel.InteractableModel.Interactables.Where(ia => ia.Type == InteractableType.Pedestrian
            ).ToList().ConvertAll (ia => ia.HitTiming);
        }

        /// <summary>
        /// Counts the EmptyPedestrian interactables that are flagged PUPWillKill.
        /// </summary>
        private int GetExtraPeds ()
        {
            return TrackModel.InteractableModel.Interactables.Where(ia => ia.Type == InteractableType.EmptyPedestrian && ia.PUPWillKill).Count();
        }

        private void SelectCrashType (DynamicCrashValues dynamicCrashValues)
        {
            Feedback.Log (LOG_TAG, "Select crash type in weighclass: " + dynamicCrashValues.ActiveWeightClass);
            ICarModel_Writeable winCarModel = TrackModel.PlayerCar.Model;
            ICarModel_Writeable loseCarModel = TrackModel.EnemyCar.Model;

            string winnerID = string.Empty;
            string loserID = string.Empty;

            // The IDs are ordered by the actual winner, so the provider always receives the winner
            // first, whichever car the player drives.
            if (winCarModel.IsWinner)
            {
                winnerID = winCarModel.Config.CarId;
                loserID = loseCarModel.Config.CarId;
            }
            else
            {
                winnerID = loseCarModel.Config.CarId;
                loserID = winCarModel.Config.CarId;
            }

            string crashName = CrashDataProvider.GetCrashName (winnerID, loserID, BalanceDataProvider.CrashBalanceData);

            // Intensity 0, 1 and 2 append _S, _M or _L and force that crash on the provider, so a
            // base name with intensity 2 becomes base_L. Any other intensity leaves
            // ManuallyChooseCrash uncalled.
            switch (dynamicCrashValues.CrashIntensity)
            {
                case 0:
                    crashName += "_S"; //small
                    CrashDataProvider.ManuallyChooseCrash (crashName);
                    break;
                
                case 1:
                    crashName += "_M"; //medium
                    CrashDataProvider.ManuallyChooseCrash (crashName);
                    break;

                case 2:
                    crashName += "_L";//long
                    CrashDataProvider.ManuallyChooseCrash (crashName);
                    break;
            }
            Feedback.Log (LOG_TAG, "ChosenCrashName: " + crashName + " Result: " + dynamicCrashValues.CrashDamageValueNormalized);
        }

        /// <summary>
        /// Without slow motion only TimeUntilCrash is needed, since HandleSlowDown then just waits
        /// for impact.
        /// </summary>
        private void SetupSlowDown ()
        {
            CameraSlowMotionValues crashValues = CrashDataProvider.GetCrashValuesOfChosenCrash ().SlowMotionValues;

            UseSlowMo = crashValues.UseSlowMo;

            if (!UseSlowMo)
            {
                // Distance from the crash point to z = 0 divided by the current speed: a point at
                // z = -20 moving at 40 gives 0.5 seconds.
                TimeUntilCrash = -(TrackModel.PlayerCar.View.CrashPoint.position.z / TrackModel.PlayerCar.Model.SpeedTotal);
                return;
            }

            TimeUntilSlowMoStart = crashValues.StartTime;
            TimeUntilMainSlowMoReached = crashValues.StartDuration;
            TimeUntiMainSlowMoOver = crashValues.MainSlowMoDuration;
            TimeUntilReturnToNormalOver = crashValues.StopDuration;
            GoalSlowMoSpeed = crashValues.GoalSlowTime;

            if (TimeUntilMainSlowMoReached == 0)
            {
                StartTimeDecrementPerSecond = 0f;
            }
            else
            {
                // Rate that takes the scale from 1 to the goal within StartDuration: a goal of 0.2
                // over 0.4 s gives 2 per second.
                StartTimeDecrementPerSecond = (1.0f - GoalSlowMoSpeed) / TimeUntilMainSlowMoReached;
            }

            if (TimeUntilReturnToNormalOver == 0)
            {
                StopTimeAccelPerSecond = 0f;
            }
            else
            {
                StopTimeAccelPerSecond = (1.0f - GoalSlowMoSpeed) / TimeUntilReturnToNormalOver;
            }

            // The state machine starts out waiting, and TimeSinceCrash restarts at 0 because it
            // only grows after impact.
            SlowMoState = SlowMoSate.WaitForStart;
            TimeUntilCrash = -(TrackModel.PlayerCar.View.CrashPoint.position.z / TrackModel.PlayerCar.Model.SpeedTotal);
            TimeSinceCrash = 0f;
        }

        /// <summary>
        /// The deltaTime argument is not read. The state methods use Time.deltaTime, which Unity
        /// scales by timeScale, so all slow-motion durations elapse in scaled time. Slow motion
        /// advances before sounds, so HandleSounds sees this frame's state.
        /// </summary>
        public void Update (float deltaTime)
        {
            HandleSlowDown ();
            HandleSounds ();
        }

        private void HandleSounds ()
        {
            // A quarter second before impact both sweeps are queued: the slow-down pair at once
            // and the speed-up pair with an offset of 2.
            if (TimeUntilCrash <= 0.25f && !AlreadyPlayedSlowMoSound)
            {
                PlaySoundsOnce (new string[]{ AudioItems.Crash_Bed_SlowDown.ToString(), AudioItems.Crash_Shards_SlowDown.ToString() }, ref AlreadyPlayedSlowMoSound, 1, 0.0f);
                PlaySoundsOnce (new string[]{ AudioItems.Crash_Bed_SpeedUp.ToString(), AudioItems.Crash_Shards_SpeedUp.ToString() }, ref AlreadyPlayedSpeedUpSound, 1, 2.0f);
            }

            // At or after impact, the glass hit plays together with the losing car's impact sound.
            // The window break is added only when the player lost.
            if (TimeUntilCrash <= 0.0f)
            {
                string carImpactSound = string.Empty;

                if (TrackModel.PlayerCar.Model.IsWinner)
                {
                    carImpactSound = TrackModel.EnemyCar.View.CrashImpactSound;
                }
                else
                {
                    carImpactSound = TrackModel.PlayerCar.View.CrashImpactSound;
                }

                PlaySoundsOnce (new string[]{ AudioItems.Crash_Glass_Impact1.ToString(), carImpactSound }, ref AlreadyPlayedCrashSounds, 1, 0.0f);

                if (!TrackModel.PlayerCar.Model.IsWinner)
                {
                    PlaySoundsOnce (new string[]{ AudioItems.Window_Break.ToString () }, ref AlreadyPlayedWindowBreak, 1, 0.0f);
                }
            }

            // Once slow motion is finished, the enemy fire loop and the player's win idle are
            // called on every update. The ambience and the win or lose announcer play once, and
            // both announcers share one flag.
            if (SlowMoState == SlowMoSate.Finished)
            {
                TrackModel.EnemyCar.View.StartFireLoopSound();
                TrackModel.PlayerCar.View.PlayWinEngineIdle ();
                PlaySoundsOnce (new string[]{ AudioItems.Win.ToString() }, ref AlreadyPlayedWinAmbience, 0.7f, 1f);
                if (TrackModel.PlayerCar.Model.IsWinner)
                {
					PlaySoundsOnce (new string[]{ AudioItems.Win_Announcer.ToString() }, ref AlreadyPlayedWinAnnouncer, 1, 3);
                }
                else
                {
					PlaySoundsOnce (new string[]{ AudioItems.Loose_Announcer.ToString() }, ref AlreadyPlayedWinAnnouncer, 1, 3);
                }
            }
        }

        /// <summary>
        /// Without slow motion, the crash estimate is refreshed until it turns negative. The state
        /// then jumps straight to Finished, so the finished handling runs in the same call.
        /// </summary>
        private void HandleSlowDown ()
        {
            if (!UseSlowMo)
            {
                if (TimeUntilCrash >= 0)
                {
                    TimeUntilCrash = -(TrackModel.PlayerCar.View.CrashPoint.position.z / TrackModel.PlayerCar.Model.SpeedTotal);
                }

                if (TimeUntilCrash >= 0)
                {
                    return;
                }

                SlowMoState = SlowMoSate.Finished;
            }

            switch (SlowMoState)
            {
                case SlowMoSate.WaitForStart:
                    CheckForSlowMoStart ();
                    break;
                case SlowMoSate.Starting:
                    StartSlowMo ();
                    break;
                case SlowMoSate.InMainSlowMo:
                    CheckForSlowMoStop ();
                    break;
                case SlowMoSate.Stopping:
                    StopSlowMo ();
                    break;
                case SlowMoSate.Finished:

                    // The flag keeps OnSlowMoFinished to a single call, although this case is
                    // reached on every later update.
                    if (!SendSlowMoFinishedMsg)
                    {
                        OnSlowMoFinished ();
                        SendSlowMoFinishedMsg = true;
                    }
                    
                    break;
                default:
                    Feedback.Error (LOG_TAG, "Unhandled SlowMotionState: " + SlowMoState);
                    break;
            }
        }

        /// <summary>
        /// Raises the scale by StopTimeAccelPerSecond each frame until StopDuration is used up,
        /// then sets it to exactly 1 so accumulated steps never leave the game slightly slowed.
        /// </summary>
        private void StopSlowMo ()
        {
            TimeUntilReturnToNormalOver -= Time.deltaTime;
            Time.fixedDeltaTime = 0.02f * Time.timeScale;

            if (TimeUntilReturnToNormalOver <= 0)
            {
                SetTimeScale (1f);
                SlowMoState = SlowMoSate.Finished;
            }
            else
            {
                SetTimeScale (Time.timeScale + StopTimeAccelPerSecond * Time.deltaTime);
            }
        }

        /// <summary>
        /// Holds the goal scale for MainSlowMoDuration, then hands over to the ramp up.
        /// </summary>
        private void CheckForSlowMoStop ()
        {
            TimeUntiMainSlowMoOver -= Time.deltaTime;

            if (TimeUntiMainSlowMoOver <= 0)
            {
                SlowMoState = SlowMoSate.Stopping;
            }
        }

        /// <summary>
        /// Mirror of StopSlowMo: steps the scale down, and sets GoalSlowMoSpeed exactly when
        /// StartDuration runs out. A zero duration therefore jumps to the goal on the first frame.
        /// </summary>
        private void StartSlowMo ()
        {
            TimeUntilMainSlowMoReached -= Time.deltaTime;

            if (TimeUntilMainSlowMoReached <= 0)
            {
                SetTimeScale (GoalSlowMoSpeed);
                SlowMoState = SlowMoSate.InMainSlowMo;
            }
            else
            {
                SetTimeScale (Time.timeScale - StartTimeDecrementPerSecond * Time.deltaTime);
            }
        }

        /// <summary>
        /// A StartTime of 0 or less starts slow motion that many seconds before impact, so -0.3
        /// starts it when 0.3 s remain. A positive StartTime starts it that long after impact,
        /// measured by TimeSinceCrash.
        /// </summary>
        private void CheckForSlowMoStart ()
        {
            // have to add the time since until the crash happens
            if (TimeUntilCrash >= 0)
            {
                TimeUntilCrash = -(TrackModel.PlayerCar.View.CrashPoint.position.z / TrackModel.PlayerCar.Model.SpeedTotal);
            }
            else
            {
                TimeSinceCrash += Time.deltaTime;
            }

            if (TimeUntilSlowMoStart <= 0)
            {
                if (TimeUntilSlowMoStart <= -TimeUntilCrash)
                    SlowMoState = SlowMoSate.Starting;
            }
            else
            {
                if (TimeUntilSlowMoStart <= TimeSinceCrash)
                    SlowMoState = SlowMoSate.Starting;
            }
        }

        /// <summary>
        /// Plays the list only on the first call for a given flag, passing offsetTime through, and
        /// then marks the flag.
        /// </summary>
        private void PlaySoundsOnce (string[] audioItems, ref bool alreadyPlayed, float volume = 1, float offsetTime = 0)
        {
            if (!alreadyPlayed)
            {
                AudioController.PlayListOfSounds(audioItems, null, 1, offsetTime, 0);
            }
            alreadyPlayed = true;
        }

        private DynamicCrashValues LoadDynamicCrashValues ()
        {
            return TrackModel.DynamicCrashValues;
        }

        /// <summary>
        /// Clamps the scale to at least 0.01 and scales fixedDeltaTime with it, so physics keeps
        /// the same real-time step rate as at scale 1; scale 0.2 gives 0.004.
        /// </summary>
        private void SetTimeScale (float scale)
        {
            if (scale < 0.01f)
            {
                scale = 0.01f;
            }

            Time.timeScale = scale;
            Time.fixedDeltaTime = 0.02f * Time.timeScale;
        }

        /// <summary>
        /// Hands the race's dynamic values to the crash provider after the crash has been chosen.
        /// </summary>
        private void SetDynamicCrashDataToProvider (DynamicCrashValues dynamicCrashValues)
        {
            CrashDataProvider.DynamicCrashValues = dynamicCrashValues;
        }

        public void Deactivate ()
        {
        }
        #endregion ==================================
    }
}
