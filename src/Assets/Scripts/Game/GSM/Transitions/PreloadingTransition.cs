/*
 * Describes a Preloading transition between two states. The pair is set in the constructor and is
 * read-only afterwards, while the transition type is constant.
 */
using System;
using Foundation;

namespace Crashers.GSM.Transitions
{
	public class PreloadingTransition<TStateId> : IGameStateTransition<TStateId> where TStateId:IConvertible
	{
		public PreloadingTransition(TStateId fromState, TStateId toState)
		{
			FromState = fromState;
			ToState = toState;
		}
		
		public GameStateTransitionType TransitionType 
		{
			get
			{
				return GameStateTransitionType.Preloading;
			}
		}
		
		public TStateId FromState { get; private set; }
		public TStateId ToState { get; private set; }
	}
}
