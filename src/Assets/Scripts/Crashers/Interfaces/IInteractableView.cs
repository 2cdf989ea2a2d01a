/*
 * Sets up from a model and start position, loads assets by loader id, updates from car position
 * and speed, and hands out peds.
 */
using Foundation;

using UnityEngine;

namespace Crashers
{
	public interface IInteractableView
	{	
		InteractableBehaviour GetNextPed();

		System.Collections.Generic.List<InteractableBehaviour> GetNextNotHittablePeds();

		void Setup(InteractableModel model, Vector3 startPos);

		Task LoadAssets(string loaderId);

		void UnloadAssets();

		void Update(Vector3 carPos, float carSpeed);
	}
}
