/*
 * Serializable balance record for an interactable: asset ids per interactable type, spawn data and
 * a power-up effect.
 */
using System;
using System.Collections.Generic;

namespace Crashers
{
	[Serializable]
	public class InteractableBalanceData
	{
		public Dictionary<InteractableType, List<string>> AssetIds;
		public InteractableSpawnData SpawnData;
		public PowerUpBalanceData PowerupEffect;
	}
}
