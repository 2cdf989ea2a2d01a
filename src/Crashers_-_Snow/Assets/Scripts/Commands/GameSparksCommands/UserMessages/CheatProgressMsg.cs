/*
 * Message carrying a saved progress as one string, with nested Success and Failure replies; unlike
 * the other Cheat messages' Failure types, its Failure carries an error text.
 */
using Happy.Messages;

namespace Crashers
{
    /// <summary>
    /// Dev cheat: replaces the account by a saved progress (CheatProgressCommand).
    /// </summary>
    public class CheatProgressMsg : HappyMessageBase
    {
        public string ProgressSave;

        public CheatProgressMsg(object sender, string progressSave) : base(sender)
        {
            ProgressSave = progressSave;
        }

        public class Success : HappyMessageBase
        {
            public Success(object sender) : base(sender)
            {
            }
        }

        public class Failure : HappyMessageBase
        {
            /// <summary>
            /// Holds whatever text the Failure constructor was given, null included, since nothing
            /// checks it.
            /// </summary>
            public string ErrorMsg;

            public Failure(object sender, string errorMsg) : base(sender)
            {
                ErrorMsg = errorMsg;
            }
        }
    }
}
