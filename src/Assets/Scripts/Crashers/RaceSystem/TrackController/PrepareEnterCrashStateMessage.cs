using Happy.Messages;

namespace Crashers
{
    /// <summary>
    /// The race is about to enter the crash.
    /// </summary>
    public class PrepareEnterCrashStateMessage : HappyMessageBase
    {
        public PrepareEnterCrashStateMessage(object sender) : base(sender)
        {
        }
    }
}
