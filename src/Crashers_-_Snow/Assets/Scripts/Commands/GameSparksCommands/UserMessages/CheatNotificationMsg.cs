/*
 * Message holding a notification id and a delay, answered by the nested Success or Failure, both
 * carrying only their sender.
 */
using Happy.Messages;

namespace Crashers
{
    /// <summary>
    /// Dev cheat: has the server send a notification after a delay.
    /// </summary>
    public class CheatNotificationMsg : HappyMessageBase
    {
        public string MessageId;
        /// <summary>
        /// DelayInSeconds is an int, so only whole seconds can be asked for; the constructor stores
        /// any value, zero or negative included.
        /// </summary>
        public int DelayInSeconds;

        public CheatNotificationMsg(object sender, string messageId, int delayInSeconds) : base(sender)
        {
            MessageId = messageId;
            DelayInSeconds = delayInSeconds;
        }

        public class Success : HappyMessageBase
        {
            public Success(object sender) : base(sender)
            {
            }
        }

        public class Failure : HappyMessageBase
        {
            public Failure(object sender) : base(sender)
            {
            }
        }
    }
}
