/*
 * Builds a list of interactables from spawn settings, car timing and unlocked power-ups.
 */
using System.Collections.Generic;

namespace Crashers
{
	public interface IInteractableSpawner
	{
		List<InteractableData> CreateSpawnList(InteractableSpawnData spawnData, CarTimingData carTiming, List<PowerUpInfo> unlockedPowerUps);
	}
}
