/*
 * Message naming a weight class and the progress value to give it, answered by the nested Success
 * or Failure, neither of which carries data.
 */
using Happy.Messages;

namespace Crashers
{
    /// <summary>
    /// Dev cheat: sets the main location progress of a weight class.
    /// </summary>
    public class CheatMainLocationProgressMsg : HappyMessageBase
    {
        /// <summary>
        /// The weight class is a plain string, stored as given, and NewProgress is likewise stored
        /// without a check.
        /// </summary>
        public string WeightClass;
        public int NewProgress;

        public CheatMainLocationProgressMsg(object sender, string weightClass, int newProgress) : base(sender)
        {
            WeightClass = weightClass;
            NewProgress = newProgress;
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
