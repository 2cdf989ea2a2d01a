/*
 * Holds the current state id, switches to another state by id and updates the current one.
 */
namespace Happy.SimpleStateMachine {

    public interface ISimpleStateMachine<TStateId> {
        TStateId CurrentStateId { get; }

        void GoToState(TStateId stateId);

        void UpdateCurrentState();
    }
}
