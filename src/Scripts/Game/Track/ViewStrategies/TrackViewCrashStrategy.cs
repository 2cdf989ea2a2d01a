/*
 * Sequences the crash presentation through a small forward-only state machine driven by elapsed
 * time, and fades the crash-area fog in the meantime. Activate captures the fog's starting vector,
 * builds a fresh state machine and enters InitialCrashMoment, which tells the view to start the
 * crash UI. Update accumulates delta time. At 1.5 seconds the machine moves to CrashResult, which
 * shows the result and stops recording 4.5 seconds later. At 16 seconds it moves to EndOfCrash,
 * which completes the crash. Deactivate restores the fog's starting vector.
 */
using System.Collections.Generic;
using Foundation;
using UnityEngine;

namespace Crashers
{
    public class TrackViewCrashStrategy : ITrackViewStrategy
    {
        /// <summary>
        /// All three are seconds. The result is shown 1.5 s after activation, recording stops 4.5 s
        /// after that (6 s in total), and the crash ends 16 s after activation.
        /// </summary>
        private const float STOPRECORDINGTIME = 4.5f;
        private const float SHOWRESULTTIME = 1.5f;
        private const float HIDECRASHRESULTTIME = 16f;
        
        public enum TrackViewCrashStates
        {
            BeforeCrash,
            InitialCrashMoment,
            CrashResult,
            EndOfCrash
        }

        /// <summary>
        /// Holds allowed transitions and per-state actions as lists of pairs. GoToState changes
        /// state and runs the target's action only when a transition from the current state is
        /// listed; otherwise the request is silently ignored.
        /// </summary>
        private class TrackViewStateMachine
        {
            private List<KeyValuePair<TrackViewCrashStates, TrackViewCrashStates>> StateTransitions;
            private List<KeyValuePair<TrackViewCrashStates, System.Action>> StateActivationActions;

            public TrackViewCrashStates CurrentCrashState { get; private set; }

            public TrackViewStateMachine()
            {
                StateTransitions = new List<KeyValuePair<TrackViewCrashStates, TrackViewCrashStates>>();
                StateActivationActions = new List<KeyValuePair<TrackViewCrashStates, System.Action>>();

                CurrentCrashState = TrackViewCrashStates.BeforeCrash;
                SetupStates();
            }

            public void GoToState(TrackViewCrashStates newState)
            {
                if (HasTransition(CurrentCrashState, newState))
                {
                    CurrentCrashState = newState;
                    ActivateState(newState);
                }
            }

            private void ActivateState(TrackViewCrashStates stateToActivate)
            {
                // List.Find returns a default pair with a null action when a state has none, so
                // every reachable state needs an action registered before GoToState is called.
                KeyValuePair<TrackViewCrashStates, System.Action> stateActivationActionPair = 
                    StateActivationActions.Find(x => x.Key == stateToActivate);
                stateActivationActionPair.Value.Invoke();
            }

            private bool HasTransition(TrackViewCrashStates fromState, TrackViewCrashStates toState)
            {
                bool success = false;
                // Scans every listed transition from the current state; duplicate entries change
                // nothing, since only a true or false result is returned.
                List<KeyValuePair<TrackViewCrashStates, TrackViewCrashStates>> possibleTransitions = StateTransitions.FindAll(x => x.Key == fromState);

                foreach (var transition in possibleTransitions)
                {
                    if (transition.Key == fromState && transition.Value == toState)
                    {
                        success = true;
                    }
                }

                return success;
            }

            private void AddStateTransition(TrackViewCrashStates stateFrom, TrackViewCrashStates stateTo)
            {
                StateTransitions.Add(new KeyValuePair<TrackViewCrashStates, TrackViewCrashStates>(stateFrom, stateTo));
            }

            public void AddStateActivationAction(TrackViewCrashStates state, System.Action activationAction)
            {
                StateActivationActions.Add(new KeyValuePair<TrackViewCrashStates, System.Action>(state, activationAction));
            }

            /// <summary>
            /// Transitions run one way only, from BeforeCrash to InitialCrashMoment to CrashResult
            /// to EndOfCrash, so no state can be skipped or re-entered.
            /// </summary>
            private void SetupStates()
            {
                AddStateTransition(TrackViewCrashStates.BeforeCrash, TrackViewCrashStates.InitialCrashMoment);
                AddStateTransition(TrackViewCrashStates.InitialCrashMoment, TrackViewCrashStates.CrashResult);
                AddStateTransition(TrackViewCrashStates.CrashResult, TrackViewCrashStates.EndOfCrash);
            }
        }

        private TrackView View;
        private IEveryplayHandler EveryplayHandler;

        /// <summary>
        /// CurrentFogFadingTime counts down the remaining fade time, FogFadingStart is restored on
        /// Deactivate, and FogFadingDifference is the change applied per second of fading.
        /// </summary>
        private float CurrentFogFadingTime;
        private Vector4 FogFadingTarget;
        private Vector4 FogFadingStart;
        private Vector4 FogFadingDifference;

        /// <summary>
        /// Seconds accumulated over this instance's updates. It starts at zero because each race
        /// state change creates a new strategy.
        /// </summary>
        private float TimePassed;

        private TrackViewStateMachine StateMachine;

        public TrackViewCrashStrategy(TrackView view, IEveryplayHandler everyplayHandler)
        {
            View = view;
            EveryplayHandler = everyplayHandler;
        }

        public RaceStateId Id
        {
            get { return RaceStateId.Crash; }
        }

        private TrackViewCrashStates CurrentCrashState
        {
            get
            {
                return StateMachine.CurrentCrashState;
            }
        }

        public void Activate()
        {
            SetupCrashFogValues();
            // The state machine must exist with its actions registered before GoToState, which
            // immediately calls the view's InitialCrashMoment.
            SetupStateMachine();


            StateMachine.GoToState(TrackViewCrashStates.InitialCrashMoment);
        }

        private void SetupStateMachine()
        {
            StateMachine = new TrackViewStateMachine();
            SetupStateActivations();
        }

        public void Deactivate()
        {
            RevertFogValues();
        }

        private void ShowCrashUI()
        {
            View.InitialCrashMoment();
        }

        private void ShowCrashResult()
        {
            View.CrashResult();
            // Runs as a coroutine, so the recording stops 4.5 s after the result is shown without
            // holding up Update.
            Task.StartCoroutineAsTask(Co_StopEveryplayRecording(), string.Empty);
        }

        private System.Collections.IEnumerator Co_StopEveryplayRecording()
        {
            yield return new WaitForSeconds(STOPRECORDINGTIME);

            EveryplayHandler.StopRecording();
        }

        private void HideCrashUI()
        {
            View.CrashFinished();
        }

        public void Update(float deltaTime)
        {
            // Fading continues while the remaining time is non-negative, so the step that crosses
            // zero still applies once.
            if (CurrentFogFadingTime >= 0)
            {
                UpdateCrashFog(deltaTime);
            }

            UpdateTime(deltaTime);

            // Both checks run in the same call, so one large delta can pass through CrashResult to
            // EndOfCrash at once. At 1.4 s, a delta of 15 gives 16.4 s and both transitions fire.
            if (TimeHasPassed(SHOWRESULTTIME) && CurrentCrashState == TrackViewCrashStates.InitialCrashMoment)
            {
                StateMachine.GoToState(TrackViewCrashStates.CrashResult);
            }

            if (TimeHasPassed(HIDECRASHRESULTTIME) && CurrentCrashState == TrackViewCrashStates.CrashResult)
            {
                StateMachine.GoToState(TrackViewCrashStates.EndOfCrash);
            }
        }

        private bool TimeHasPassed(float timeToHavePassed)
        {
            return TimePassed >= timeToHavePassed;
        }

        private void UpdateTime(float deltaTime)
        {
            TimePassed += deltaTime;
        }

        private void SetupCrashFogValues()
        {
            // The material's current "_Fade" vector becomes the start, and its difference to the
            // view's target is the amount UpdateCrashFog applies per second.
            FogFadingStart = View.CrashAreaFog.material.GetVector("_Fade");
            FogFadingDifference = View.TargetFogFading - FogFadingStart;
            CurrentFogFadingTime = View.FogFadingTime;
        }

        private void UpdateCrashFog(float deltaTime)
        {
            CurrentFogFadingTime -= deltaTime;
            var fog = View.CrashAreaFog.material.GetVector("_Fade");
            // Adds the per-second difference scaled by delta time; a difference of (0,0,0.5,0)
            // over a 0.02 s step adds 0.01 to z.
            fog += FogFadingDifference * deltaTime;
            View.CrashAreaFog.material.SetVector("_Fade", fog);
        }

        private void RevertFogValues()
        {
            View.CrashAreaFog.material.SetVector("_Fade", FogFadingStart);
        }

        private void SetupStateActivations()
        {
            // Each state gets an action, including a no-op for BeforeCrash, so ActivateState
            // always finds an entry.
            StateMachine.AddStateActivationAction(TrackViewCrashStates.BeforeCrash, delegate { });
            StateMachine.AddStateActivationAction(TrackViewCrashStates.InitialCrashMoment, ShowCrashUI);
            StateMachine.AddStateActivationAction(TrackViewCrashStates.CrashResult, ShowCrashResult);
            StateMachine.AddStateActivationAction(TrackViewCrashStates.EndOfCrash, HideCrashUI);
        }
    }
}
