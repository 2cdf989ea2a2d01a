/*
 * A MonoBehaviour whose only member is a log tag constant.
 */
using UnityEngine;
using Happy.Messages;
using Happy.Feedback_;

namespace Crashers.Telemetry
{
	public class NudgeInteropHelper : MonoBehaviour
	{
		private const string LOG_TAG = "NudgeInteropHelper";
	}
}
