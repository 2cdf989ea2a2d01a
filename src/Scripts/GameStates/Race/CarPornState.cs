/*
 * Race sub-state that loads nothing and, on Enter, only switches the track controller to the
 * strategy for its own id. Every other lifecycle call does nothing or returns a completed task.
 */
using Crashers;
using Crashers.GameStates;
using UnityEngine;
using Zenject;
using Crashers.Telemetry;

namespace Crashers.GameStates.Race
{
	public class CarPornState : IGameState<RaceStateId>
	{
		private TrackController TrackController;
		private IUnlockSystem<UnlockId> UnlockSystem;

		public CarPornState(TrackController trackController, INudge nudge, IUnlockSystem<UnlockId> unlockSystem, UserAccount userAccount)
		{
			TrackController = trackController;
			UnlockSystem = unlockSystem;
		}

		public RaceStateId Id
		{
			get
			{
				return RaceStateId.CarPorn;
			}
		}

		public string LoaderId
		{
			get
			{
				return "State://CarPorn";
			}
		}

		public string ForcedScreenOrderId
		{
			get;
			private set;
		}

		/// <summary>
		/// True until UnlockId.ThirdCrash is unlocked.
		/// </summary>
		private bool IsTutorialRace
		{
			get
			{
				return !UnlockSystem.IsUnlocked(UnlockId.ThirdCrash);
			}
		}

		public Foundation.Task Load()
		{
			return Foundation.Task.EmptyTask;
		}

		public Foundation.Task Enter(RaceStateId oldStateId)
		{
			// The strategy is keyed by this state's Id, RaceStateId.CarPorn.
			TrackController.SetActiveStrategy(Id);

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
