/*
 * Development toggles and tuning values for a race: feature switches, UI displays, track asset and
 * width, interactable spacing distances and pedestrian group layout. Every member is a read-write
 * property except SetPersistentUnlock, which takes an unlock id and state.
 */
namespace Crashers
{
	public interface IDevSettings
	{
		bool ActionMomentsEnabled { get; set; }

		bool ActionMomentsVisible { get; set; }

		bool PedestriansEnabled { get; set; }

		RaceType RaceMode { get; set; }

		bool GasPedalEnabled { get; set; }

		bool ShowSpeed { get; set; }
		
		bool ShowPowerUpPanel { get; set; }

		bool ShowFpsCounter { get; set; }
		
		bool ReturnToCenter { get; set; }

		bool SwipeGestures { get; set; }

		string TrackAssetId { get; set; }

		float TrackWidth { get; set; }

		float DistanceToFirstInteractable { get; set; }

		float DistanceBetweenLastInteractableAndCrash { get; set; }

		float DistanceBetweenInteractables { get; set; }

		bool UsePedestrianGroups { get; set; }

		int PedsPerGroup { get; set; }

		float PedGroupRadius { get; set; }

		float PedGroupPadding { get; set; }

		float PedGroupStretch { get; set; }

		void SetPersistentUnlock(UnlockId unlockId, UnlockState unlockState);
	}
}
