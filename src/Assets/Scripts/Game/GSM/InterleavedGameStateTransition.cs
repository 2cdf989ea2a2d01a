using System;
using Foundation;

namespace Crashers
{
    /// <summary>
    /// The interleaved game state transition allows us to prepare for a state
    /// by defining what is common in a certain state transition flow.
    /// </summary>
    public class InterleavedGameStateTransition<TStateId> : IGameStateTransition<TStateId> where TStateId:IConvertible
	{
		public InterleavedGameStateTransition(TStateId fromState, TStateId toState)
		{
			FromState = fromState;
			ToState = toState;
		}

		/// <summary>
		/// Always Interleaved. From and to states are fixed at construction and can't be changed
		/// from outside.
		/// </summary>
		public GameStateTransitionType TransitionType
		{
			get
			{
				return GameStateTransitionType.Interleaved;
			}
		}
		
		public TStateId FromState { get; private set; }
		public TStateId ToState { get; private set; }
	}
}
