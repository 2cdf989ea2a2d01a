/*
 * Data shapes for crash balancing: a force curve and crash file entries grouped under string keys.
 */
using System.Collections.Generic;

namespace Crashers
{
	public class CrashFile
	{
		public string CarId;
		public string CrashFileId;
	}

	public class CrashBalanceValues 
	{
		public LinearCurve WeightSpeedForceCurve;
		public Dictionary<string, List<CrashFile>> Crashes;
	}
}
