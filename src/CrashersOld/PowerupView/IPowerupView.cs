/*
 * Power-up visuals for a car view: load effects, activate with an optional flip and an offset
 * defaulting to a zero vector, deactivate, start sounds, with flags for ped, shift and armour
 * kinds.
 */
using Foundation;

using UnityEngine;

namespace Crashers
{
    public interface IPowerupView
    {		
	    Task LoadEffects(CarView carView);

		void Activate(CarView carView, bool flipped = false, Vector3 offset = new Vector3());

		void Deactivate(CarView carView);

		void StartSoundEffects(CarView view);

		string Id { get; }
		
		bool PedPowerUp { get; }
		
		bool ShiftPowerUp { get; }
		
		bool ArmourPoweruP { get; }
    }
}
