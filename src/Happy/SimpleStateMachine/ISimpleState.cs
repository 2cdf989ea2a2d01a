/*
 * A state known by its id, which can be entered, updated and left.
 */
namespace Happy.SimpleStateMachine {

    public interface ISimpleState<TStateId> {
        TStateId Id { get; }

        void Enter();

        void Update();

        void Leave();
    }
}
