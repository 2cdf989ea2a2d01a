/*
 * Describes a LoadingScreen transition between two states, together with the id of the loading
 * screen to show. All values come from the constructor and can't change after it.
 */
using System;
using Foundation;

namespace Crashers.GSM.Transitions
{
	public class LoadingScreenTransition<TStateId> : IGameStateTransition<TStateId> where TStateId:IConvertible
	{
		public LoadingScreenTransition(TStateId fromState, TStateId toState, LoadingScreenId loadingScreen)
		{
			FromState = fromState;
			ToState = toState;
			LoadingScreen = loadingScreen;
		}
		
		public GameStateTransitionType TransitionType 
		{
			get
			{
				return GameStateTransitionType.LoadingScreen;
			}
		}
		
		public TStateId FromState { get; private set; }
		public TStateId ToState { get; private set; }
		public LoadingScreenId LoadingScreen { get; private set; }
	}
}
