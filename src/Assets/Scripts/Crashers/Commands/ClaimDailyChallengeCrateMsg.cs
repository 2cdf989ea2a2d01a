/*
 * The request carries nothing beyond its sender. The nested Success reply brings the crate's
 * reward data, and Failure carries no fields, so the reply cannot say why a claim failed.
 */
using Happy.Messages;

namespace Crashers.Messages
{
    /// <summary>
    /// Claims the crate for finishing all daily challenges.
    /// </summary>
    public class ClaimDailyChallengeCrateMsg : HappyMessageBase
    {
        public ClaimDailyChallengeCrateMsg(object sender) : base(sender)
        {
        }

        public class Success : HappyMessageBase
        {
            public RewardData Reward;

            public Success(object sender, RewardData reward) : base(sender)
            {
                Reward = reward;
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
