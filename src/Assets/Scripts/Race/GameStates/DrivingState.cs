/*
 * Nested race state for the driving phase. Entering it tells the shared TrackController to switch
 * to the strategy keyed by RaceStateId.Drive. Every other lifecycle step finishes at once.
 */
using UnityEngine;
using Happy.Messages;
using Happy.PlayAnalytics;

namespace Crashers.GameStates.Race
{
	public class DrivingState : IGameState<RaceStateId>
	{
		TrackController TrackController;

		public DrivingState(TrackController trackController)
		{
			TrackController = trackController;
		}

		public RaceStateId Id
		{
			get { return RaceStateId.Drive; }
		}

		public string LoaderId
		{
			get { return "State://Driving"; }
		}

		public string ForcedScreenOrderId { get; private set; }

		public Foundation.Task Load()
		{
			return Foundation.Task.EmptyTask;
		}

		public Foundation.Task Enter(RaceStateId oldStateId)
		{
			// Passing Id keeps the active track strategy in step with the race state that is
			// current.
			TrackController.SetActiveStrategy(this.Id);
			return Foundation.Task.EmptyTask;
		}

		public void Pause()
		{
		}

		public void Resume()
		{
		}

		public Foundation.Task Leave()
		{
			return Foundation.Task.EmptyTask;
		}

		public void Exit()
		{
		}

		public void EnterComplete()
		{
		}
	}
}
