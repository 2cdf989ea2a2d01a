// Stand-in for the Adjust SDK (com.adjust.sdk: install attribution and analytics): it starts, sends nothing, and the
// user is never attributed, so the attribution callback never fires.
using System;

namespace com.adjust.sdk
{
	public enum AdjustEnvironment { Sandbox, Production }

	public enum AdjustLogLevel { Verbose = 1, Debug, Info, Warn, Error, Assert, Suppress }

	public class AdjustConfig
	{
		public AdjustConfig(string appToken, AdjustEnvironment environment)
		{
		}

		public void setLogLevel(AdjustLogLevel logLevel)
		{
		}

		public void setAttributionChangedDelegate(Action<AdjustAttribution> attributionChangedDelegate, string sceneName = "Adjust")
		{
		}
	}

	public class AdjustAttribution
	{
		public string adid { get; set; }
		public string network { get; set; }
		public string adgroup { get; set; }
		public string campaign { get; set; }
		public string creative { get; set; }
		public string clickLabel { get; set; }
		public string trackerName { get; set; }
		public string trackerToken { get; set; }
	}

	public static class Adjust
	{
		public static void start(AdjustConfig adjustConfig)
		{
		}
	}
}
