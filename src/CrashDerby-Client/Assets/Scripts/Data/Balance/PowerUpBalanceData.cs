/*
 * Power item balance record extended with a slot and a list of status effects.
 */
using System;

namespace Crashers
{
	[Serializable]
	public class PowerUpBalanceData: PowerItemBalanceData
	{
		public int Slot;

		public System.Collections.Generic.List<PowerUpStatusEffect> PowerUpEffects;
	}
}
