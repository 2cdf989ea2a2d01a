/*
 * Unity asset holding per-platform API keys. Nudge loads it from Resources and reads only
 * AndroidAPIKey.
 */
using UnityEngine;

namespace Crashers.Telemetry
{
	public class NudgeSettings : ScriptableObject
	{
		[SerializeField] private string _androidAPIKey = null;
		[SerializeField] private string _iosAPIKey = null;
		
		public string AndroidAPIKey { get { return _androidAPIKey; } }
		public string IosAPIKey { get { return _iosAPIKey; } }
	}
}
