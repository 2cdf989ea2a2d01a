using Happy.Messages;

namespace Crashers
{
    /// <summary>
    /// Claims the currency earned with the player's new level.
    /// </summary>
    public class ClaimLevelUpMsg : HappyMessageBase
    {
        public ClaimLevelUpMsg(object sender) : base(sender)
        {
        }

        public class Failure : HappyMessageBase
        {
            public Failure(object sender) : base(sender)
            {
            }
        }
    }
}
