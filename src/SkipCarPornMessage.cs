using Happy.Messages;

namespace Crashers
{
	/// <summary>
	/// The player skipped the car presentation before the race.
	/// </summary>
	public class SkipCarPornMessage : HappyMessageBase
	{
		/// <summary>
		/// No payload; the skip itself is the whole message.
		/// </summary>
		public SkipCarPornMessage(object sender) : base(sender)
		{
		}
	}
}
