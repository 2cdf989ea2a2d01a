/*
 * Serializable base record for power items: cost, charge limit, expiration type and localization
 * ids, extended by power-ups and sponsors.
 */
using System;

namespace Crashers
{
	[Serializable]
	public class PowerItemBalanceData
	{
		public string Id;
		public string IconId;
		public int Category;
		public PowerItemExpirationType ExpirationType;
		public int MaxCharges;

		public Currency Cost;

		public string LocalizedTitleId;
		public string LocalizedDescriptionId;

	}
}
