using System;

namespace Happy.AutoBuildSystem
{
	/// <summary>
	/// Settings of a build, written by the build system into the Resources text asset "Settings".
	/// </summary>
	[Serializable]
	public class Settings
	{
		public string Version;
		public bool DevUIEnabled;
		public bool FeedbackLog;
	}
}
