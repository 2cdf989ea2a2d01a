/*
 * Message naming a weight class and the ownership value to set, with nested Success and Failure
 * replies that carry only their sender.
 */
using Happy.Messages;

namespace Crashers
{
    /// <summary>
    /// Dev cheat: sets the zone ownership of a weight class.
    /// </summary>
    public class CheatOwnershipMsg : HappyMessageBase
    {
        public string WeightClass;
        /// <summary>
        /// Both fields are stored as given; nothing ties NewValue to a range.
        /// </summary>
        public int NewValue;

        public CheatOwnershipMsg(object sender, string weightClass, int newValue) : base(sender)
        {
            WeightClass = weightClass;
            NewValue = newValue;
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
