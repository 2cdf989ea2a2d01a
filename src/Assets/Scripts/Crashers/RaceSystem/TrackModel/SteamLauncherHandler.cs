/*
 * Simulates the steam launcher gauge. Each Update raises TrackModel.SteamLauncherValue while the
 * button is held and lets it sink otherwise, scaling both rates by the car's power, and then
 * stores the grade the current value would earn. Launch freezes the gauge and grades the value,
 * unless a race cheat applies. It then adds the matching impact force to the player car, publishes
 * that bonus and tells the track model. PressSteamLauncher and ReleaseSteamLauncher only set the
 * flag that Update reads.
 */
using System;
using UnityEngine;
using Zenject;
using Happy.Settings;
using Happy.Events;
using Happy.Messages;
using Happy.Types;
using Range = Happy.Types.Range;

namespace Crashers
{
    public class SteamLauncherHandler
    {
        private TrackModel TrackModel;

        private SteamLauncherBalanceData LauncherConfig;

        private ICarModel_Writeable PlayerCarModel;

        private IHappyMessengerHub MessageHub;

        private bool IsPressed;

        /// <summary>
        /// Set by Launch; from then on Update leaves the gauge and the stored timing alone.
        /// </summary>
        private bool Launched = false;

        private ImpactForceCalculator ImpactForceCalculator;

        // once the launcher is full, filling stops and cooling doubles until it drops below 92%
        private bool steamlock = false;

        public class Factory : Factory<TrackModel, ICarModel_Writeable, SteamLauncherHandler>
        {
        }

        public SteamLauncherHandler (TrackModel trackModel, ICarModel_Writeable playerCarModel, IHappyMessengerHub messageHub)
        {
            TrackModel = trackModel;
            LauncherConfig = TrackModel.SteamLauncherBalanceData;
            PlayerCarModel = playerCarModel;
            MessageHub = messageHub;
            ImpactForceCalculator = new ImpactForceCalculator(playerCarModel.Config.Stats);
            
        }

        public void Update (float deltaTime)
        {
            if (!Launched)
            {
                UpdateSteamFill (deltaTime);
                // The grade is refreshed every frame, so until launch TrackModel holds the grade
                // for the current gauge value.
                TrackModel.SteamLauncherTiming = CalculateLauncherTiming ();
            }
        }

        private void UpdateSteamFill (float deltaTime)
        {
            // Sinking uses the sink speed plus a power share of TachoSinkSpeed: sink 0.35, power
            // at half of MaximumVehiclePower and TachoSinkSpeed 0.2 give 0.45 per second, or 0.9
            // while locked. The value may dip below 0 for one frame and is set to 0 on the next.
            if (TrackModel.SteamLauncherValue > 0)
            {
                // how quickly launcher is emptying
                float coolingSpeed = 1.0f;
                // how much power current car adds to the launcher emptying speed
                float gearModifier = (TrackModel.PlayerCar.Model.PowerTotal / LauncherConfig.MaximumVehiclePower) * TrackModel.PlayerCar.Model.Config.Stats.TachoSinkSpeed;

                if (steamlock == true)
                {
                    coolingSpeed = 2.0f;
                }

                TrackModel.SteamLauncherValue -= deltaTime * (LauncherConfig.SteamSinkSpeed + gearModifier) * coolingSpeed;
            }
            else
            {
                TrackModel.SteamLauncherValue = 0f;
            }

            // Filling runs after sinking in the same frame, so a held button gains the fill rate
            // minus the sink rate. The unlock branch runs in any frame with no filling, including
            // while the button is held but locked.
            if (IsPressed && !steamlock)
            {
                // how much power current car adds to the filling speed of the launcher (IF does increase filling speed)
                float gearModifier = (TrackModel.PlayerCar.Model.PowerTotal / LauncherConfig.MaximumVehiclePower) * TrackModel.PlayerCar.Model.Config.Stats.TachoRiseSpeed;
                
                TrackModel.SteamLauncherValue += deltaTime * (LauncherConfig.SteamFillupSpeed + gearModifier);

                // once launcher 100% full no more heat is added until it has cooled down
                if (TrackModel.SteamLauncherValue == 1f)
                {
                    steamlock = true;
                }
            }
            else if (TrackModel.SteamLauncherValue < 0.92f)
            {
                // once released and launcher down to (92%) steamlock no longer applies
                steamlock = false;
            }
        }

        /// <summary>
        /// Launched is set first, so later Updates stop changing the gauge.
        /// </summary>
        public void Launch ()
        {
            Launched = true;

            // Perfect forces a perfect launch, and Shift_Win and Lose force a miss; otherwise the
            // gauge is graded as usual.
            SteamLauncherTiming timing = SteamLauncherTiming.None;
            
            //Logic Cheats
            switch(RaceCheatData.CurrentRaceCheat)
            {
                case RaceCheatData.CheatType.Perfect:                
                    timing = SteamLauncherTiming.Perfect;  		
                    break;
                
                case RaceCheatData.CheatType.Shift_Win:        
                case RaceCheatData.CheatType.Lose:            
                    timing = SteamLauncherTiming.Missed;  		
                    break;
                
                default:     
                    timing = CalculateLauncherTiming ();      		
                    break;
            }
            
            CreateBoostEffect (timing);
            TrackModel.LaunchSteamLauncher (timing);
        }

        /// <summary>
        /// Without a launcher powerup, perfect is checked before good, so a value inside both
        /// ranges grades as perfect. A powerup value not listed here grades as missed.
        /// </summary>
        private SteamLauncherTiming CalculateLauncherTiming ()
        {
            PowerupLauncher l = TrackModel.PowerupLauncher;
            switch (l)
            {
                case PowerupLauncher.NoneInUse: 
                    {
                        Range perfectRange = TrackModel.SteamLauncherBalanceData.PerfectRange;

                        if (perfectRange.Covers (TrackModel.SteamLauncherValue))
                            return SteamLauncherTiming.Perfect;

                        Range goodRange = TrackModel.SteamLauncherBalanceData.GoodRange;
                        if (goodRange.Covers (TrackModel.SteamLauncherValue))
                            return SteamLauncherTiming.Good;

                        return SteamLauncherTiming.Missed;
                    }

                case PowerupLauncher.LaunchImprovement:
                    {
                        // PUP fix to calculate Perfect range
                        Range range = TrackModel.SteamLauncherBalanceData.PerfectRange;
                        // Extends the perfect range downward by its own length: a range of 0.7 to
                        // 0.8 with length 0.1 becomes 0.6 to 0.8, while the good range stays
                        // unchanged.
                        Range AddedPerfect = new Range (range.Start - range.Length, range.End);
                        if (AddedPerfect.Covers (TrackModel.SteamLauncherValue))
                            return SteamLauncherTiming.Perfect;

                        if (TrackModel.SteamLauncherBalanceData.GoodRange.Covers (TrackModel.SteamLauncherValue))
                            return SteamLauncherTiming.Good;

                        return SteamLauncherTiming.Missed;
                    }
                // The auto powerup grades every launch as perfect, whatever the gauge shows.
                case PowerupLauncher.LaunchPerfectAuto:
                    {
                        return SteamLauncherTiming.Perfect;
                    }
                default:                
                    return SteamLauncherTiming.Missed;
            }
        }

        /// <summary>
        /// Turns the grade into an impact force through the car-stats calculator, adds it to the
        /// player car, and publishes it tagged as a launch bonus.
        /// </summary>
        private void CreateBoostEffect (SteamLauncherTiming timing)
        {
            float impactForce = ImpactForceCalculator.CalculateLaunchImpactForce (timing);
            PlayerCarModel.IncreaseImpactForce (impactForce);
            MessageHub.Publish<ImpactForceBonusMessage> (new ImpactForceBonusMessage (
                this,
                impactForce,
                ImpactForceSource.Launch
            ));
        }

        public void PressSteamLauncher ()
        {
            IsPressed = true;
        }

        public void ReleaseSteamLauncher ()
        {
            IsPressed = false;
        }
    }

}
