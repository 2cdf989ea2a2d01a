/*
 * Fixed description of an InteractiveLoadingScreen transition from one state to another, also
 * carrying the loading screen id to use. The constructor sets all three values, and the private
 * setters keep them unchanged afterwards.
 */
using UnityEngine;
using System;
using Foundation;

namespace Crashers.GSM.Transitions
{
	public class InteractiveLoadingScreenTransition<TStateId> : IGameStateTransition<TStateId> where TStateId:IConvertible
	{
		public InteractiveLoadingScreenTransition(TStateId fromState, TStateId toState, LoadingScreenId loadingScreen)
		{
			FromState = fromState;
			ToState = toState;
			LoadingScreen = loadingScreen;
		}
		
		public GameStateTransitionType TransitionType 
		{
			get
			{
				return GameStateTransitionType.InteractiveLoadingScreen;
			}
		}
		
		public TStateId FromState { get; private set; }
		public TStateId ToState { get; private set; }
		public LoadingScreenId LoadingScreen { get; private set; }
	}
}
