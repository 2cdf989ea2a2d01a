using System;
using Foundation;

namespace Crashers.GameStates
{
	/// <summary>
	/// The default game state. Can be used to overwrite the players previous state.
	/// </summary>
	public class EmptyState<TStateId> : IGameState<TStateId>
		where TStateId : IConvertible
	{
		/// <summary>
		/// The default state: it loads nothing and completes every transition at once.
		/// </summary>
		public EmptyState() {}

		public TStateId Id
		{
			// For an enum id this is the value zero.
			get { return default(TStateId); }
		}

		public string LoaderId
		{
			get { return string.Empty; }
		}

		public string ForcedScreenOrderId { get; private set; }

		public Task Load()
		{
			return Task.EmptyTask;
		}

		public Task Enter(TStateId oldStateId)
		{
			return Task.EmptyTask;
		}

		public void Pause()
		{
		}

		public void Resume()
		{
		}

		public Task Leave()
		{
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
