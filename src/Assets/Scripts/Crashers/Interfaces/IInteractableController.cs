/*
 * Spawns interactables, then updates them on each call from the track, car position, width and
 * lane state.
 */
using System.Collections.Generic;

namespace Crashers
{
	public interface IInteractableController
	{
		void SpawnInteractables(List<InteractableData> interactables, CarConfig carConfig);

		void Update(TrackModel trackModel, float carXPosition, float carWidth, CarLaneState carLaneState, CarConfig carConfig);
	}
}
