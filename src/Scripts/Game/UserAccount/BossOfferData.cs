/*
 * Holds a boss offer's id and time window, and computes how many seconds are left.
 */
using System;
using UnityEngine;

namespace Crashers
{
	public class BossOfferData
	{
		public string OfferId;

		public float StartTime = -1;
		public float EndTime = -1;

		private static DateTime UnixEpochTime = new DateTime(1970, 1, 1);

		/// <summary>
		/// EndTime is in milliseconds since the Unix epoch. The result truncates toward zero and
		/// turns negative once the end has passed; e.g. EndTime 5,000,000 with 4,000 s elapsed
		/// gives 1,000.
		/// </summary>
		internal int RemainingTime
		{
			get	{
				return (int)((EndTime / 1000) - ((DateTime.UtcNow - UnixEpochTime).TotalSeconds));
			}
		}
	}
}
