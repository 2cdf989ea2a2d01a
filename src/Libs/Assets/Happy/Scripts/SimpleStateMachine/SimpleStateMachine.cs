/*
 * Runs one state at a time, identified by TStateId, using state objects made by the factory. The
 * constructor creates and enters the initial state without checking transitions. GoToState ignores
 * requests for the current state, rejects pairs that are not in the transition list, and otherwise
 * calls Leave on the old state, creates the new one and Enters it. UpdateCurrentState forwards to
 * whatever state is current.
 */
using System.Collections.Generic;
using System.Linq;
using Happy.Feedback_;
using System;

namespace Happy.SimpleStateMachine {

    public class SimpleStateMachine<TStateId> : ISimpleStateMachine<TStateId> where TStateId : IConvertible {

        public SimpleStateMachine(TStateId initialState, ISimpleStateFactory<TStateId> stateFactory, List<SimpleStateTransition<TStateId>> transitions) {
            StateFactory = stateFactory;
            CurrentState = stateFactory.Create (initialState);
            Transitions = transitions;
            CurrentState.Enter ();
        }

        private readonly string LOG_TAG = "SimpleStateMachine<"+typeof(TStateId).ToString()+">";

        private ISimpleState<TStateId> CurrentState;
        public TStateId CurrentStateId {
            get {
                return CurrentState.Id;
            }
        }

        private ISimpleStateFactory<TStateId> StateFactory;

        private List<SimpleStateTransition<TStateId>> Transitions;

        public void GoToState(TStateId stateId) {
            // A request for the current state only logs a warning; Leave and Enter are not called.
            if (stateId.Equals(CurrentState.Id)) {
				Feedback.Warning(LOG_TAG,"Ignoring request to transition from " + stateId.ToString() + " to " + stateId.ToString());
                return;
            }
            if (!TransitionExists(CurrentState.Id, stateId)) {
                // The exception is thrown before Leave, so the current state stays active and
                // untouched.
                throw new System.InvalidOperationException ("Transition from " + CurrentState.Id.ToString () + " to " + stateId.ToString () + " is not allowed!");
            }
            CurrentState.Leave ();
            // The factory is asked for a state object on every transition, so state kept inside a
            // state object survives only if the factory returns the same instance.
            CurrentState = StateFactory.Create (stateId);
            CurrentState.Enter ();
        }

        public void UpdateCurrentState() {
            CurrentState.Update();
        }

        private bool TransitionExists(TStateId fromState, TStateId toState){
            // Transitions are one-way: allowing A→B does not allow B→A unless that pair is listed
            // too.
            return Transitions.Any (t => t.FromState.Equals (fromState) && t.ToState.Equals (toState));
        }
    }

    public class SimpleStateTransition<TStateId> where TStateId : IConvertible { 
        public TStateId FromState;
        public TStateId ToState;

        public SimpleStateTransition (TStateId fromState, TStateId toState){
            FromState = fromState;
            ToState = toState;
        }
    }
}
