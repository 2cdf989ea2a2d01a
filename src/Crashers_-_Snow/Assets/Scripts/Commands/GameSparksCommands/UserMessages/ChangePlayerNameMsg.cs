/*
 * Message asking for a name change, paired with nested Success and Failure replies; Success
 * repeats the name and its Facebook flag, so a listener gets the applied name from the reply
 * itself rather than from the request.
 */
using Happy.Messages;

namespace Crashers
{
    /// <summary>
    /// Changes the player's name (ChangePlayerNameCommand); FacebookName: the name comes from Facebook.
    /// </summary>
    public class ChangePlayerNameMsg : HappyMessageBase
    {
        public string PlayerName;
        public bool FacebookName;

        public ChangePlayerNameMsg(object sender, string playerName, bool facebookName) : base(sender)
        {
            PlayerName = playerName;
            FacebookName = facebookName;
        }

        public class Success : HappyMessageBase
        {
            public string PlayerName;
            public bool FacebookName;

            public Success(object sender, string playerName, bool facebookName) : base(sender)
            {
                PlayerName = playerName;
                FacebookName = facebookName;
            }
        }

        /// <summary>
        /// Failure carries only its sender, so a listener learns that the change failed but not
        /// why.
        /// </summary>
        public class Failure : HappyMessageBase
        {
            public Failure(object sender) : base(sender)
            {
            }
        }
    }
}
