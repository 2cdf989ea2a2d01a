/*
 * Test crash data with a zero-intercept, unit-slope weight-speed force curve and no crash files.
 */
using System.Collections.Generic;

namespace Crashers
{
	public class CrashBalanceTestValues : CrashBalanceValues 
	{
		public CrashBalanceTestValues()
		{
			WeightSpeedForceCurve = new LinearCurve();
			WeightSpeedForceCurve.ValueAtZero = 0.0f;
			WeightSpeedForceCurve.Slope = 1.0f;
			Crashes = new Dictionary<string, List<CrashFile>>();
		}
	}
}
