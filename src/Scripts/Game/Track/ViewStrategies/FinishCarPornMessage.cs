using Happy.Messages;

namespace Crashers
{
    /// <summary>
    /// The car presentation before the race is over.
    /// </summary>
    public class FinishCarPornMessage : HappyMessageBase
    {
        public FinishCarPornMessage(object sender) : base(sender)
        {
        }
    }
}
