using Happy.Messages;

namespace Crashers
{
	/// <summary>
	/// The race camera switches to the crash camera.
	/// </summary>
	public class TriggerCrashCameraMessage : HappyMessageBase
	{
		public TriggerCrashCameraMessage(object sender) : base(sender)
		{
		}
	}
}
