using Happy.Messages;

namespace Crashers
{
    /// <summary>
    /// The gear shift reached the earliest point where a shift counts.
    /// </summary>
    public class GearShiftEarlyPointReachedMessage : HappyMessageBase
    {
        /// <summary>
        /// No payload: only the fact of reaching the point is reported.
        /// </summary>
        public GearShiftEarlyPointReachedMessage(object sender) : base(sender)
        {
        }
    }
}
