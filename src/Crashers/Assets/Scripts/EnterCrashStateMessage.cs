using Happy.Messages;

namespace Crashers
{
	/// <summary>
	/// The cars entered the crash.
	/// </summary>
	public class EnterCrashStateMessage : HappyMessageBase
	{
		public EnterCrashStateMessage(object sender) : base(sender)
		{
		}
	}
}
