/*
 * Describes a Simple transition between two states. The pair is fixed by the constructor, and the
 * transition type is constant.
 */
using System;
using Foundation;

namespace Crashers.GSM.Transitions
{
	public class SimpleTransition<TStateId> : IGameStateTransition<TStateId> where TStateId:IConvertible
	{
		public SimpleTransition(TStateId fromState, TStateId toState)
		{
			FromState = fromState;
			ToState = toState;
		}
		
		public GameStateTransitionType TransitionType 
		{
			get
			{
				return GameStateTransitionType.Simple;
			}
		}
		
		public TStateId FromState { get; private set; }
		public TStateId ToState { get; private set; }
	}
}
