/*
 * Power item balance record for sponsors, adding unlock conditions and a list of sponsor effects.
 */
using System;

namespace Crashers
{
	[Serializable]
	public class SponsorBalanceData : PowerItemBalanceData {
		public float UnlockAfterRace;
		public string UnlockInZone;

		public System.Collections.Generic.List<SponsorEffect> Effects;
	}
}
