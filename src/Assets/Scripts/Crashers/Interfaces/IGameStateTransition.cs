/*
 * Describes a transition by its type, source state and target state.
 */
namespace Crashers
{
	public interface IGameStateTransition<TStateId>
	{
		GameStateTransitionType TransitionType { get; }

		TStateId FromState { get; }

		TStateId ToState { get; }
	}
}
