/*
 * Builds the state object for a given state id.
 */
namespace Happy.SimpleStateMachine {

    public interface ISimpleStateFactory<TStateId> {
        ISimpleState<TStateId> Create(TStateId stateId);
    }
}
