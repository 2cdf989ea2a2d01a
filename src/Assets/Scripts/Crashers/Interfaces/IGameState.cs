/*
 * One game state's lifecycle: load, enter from the previous state id, complete entry, pause,
 * resume, leave and exit.
 */
using System;

using Foundation;

namespace Crashers
{
	public interface IGameState<StateId> where StateId : IConvertible
	{
		StateId Id { get; }

		string LoaderId { get; }

		string ForcedScreenOrderId { get; }

		Task Load();

		Task Enter(StateId oldStateId);

		void Pause();

		void EnterComplete();

		void Resume();

		Task Leave();

		void Exit();
	}
}
