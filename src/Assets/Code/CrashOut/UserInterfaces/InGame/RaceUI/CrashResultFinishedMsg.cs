using Happy.Messages;

namespace Crashers
{
	/// <summary>
	/// The crash result is shown and done with.
	/// </summary>
	public class CrashResultFinishedMsg : HappyMessageBase
	{
		/// <summary>
		/// Has no payload; the message type and sender are all it tells.
		/// </summary>
		public CrashResultFinishedMsg(object sender) : base(sender)
		{
		}
	}
}
