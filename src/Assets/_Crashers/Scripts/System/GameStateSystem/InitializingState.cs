using System;
using Foundation;

namespace Crashers.GameStates
{
	public class InitializingState : IGameState<GameStateId>
	{
		public InitializingState()
		{
		}

		public GameStateId Id
		{
			get { return GameStateId.Initializing; }
		}

		public string LoaderId
		{
			get { return "State://Initializing"; }
		}

		public string ForcedScreenOrderId { get; private set; }

		public Task Load()
		{
			throw new NotImplementedException();
		}

		public Task Enter(GameStateId oldStateId)
		{
			throw new NotImplementedException();
		}

		public void Pause()
		{
		}

		public void Resume()
		{
		}

		public Task Leave()
		{
			// Leave completes at once, so moving out of this state never waits on it.
			return Task.EmptyTask;
		}

		public void Exit()
		{
		}

		public void EnterComplete()
		{
		}
	}
}
