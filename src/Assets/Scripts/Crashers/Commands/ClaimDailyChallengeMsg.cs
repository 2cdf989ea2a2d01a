/*
 * The request names the challenge by index only. Success returns the reward together with the
 * whole list of daily challenges, so a receiver can replace its list in one step. Failure carries
 * no data.
 */
using Happy.Messages;
using System.Collections.Generic;

namespace Crashers.Messages
{
    /// <summary>
    /// Claims the reward of a finished daily challenge.
    /// </summary>
    public class ClaimDailyChallengeMsg : HappyMessageBase
    {
        /// <summary>
        /// Position of the challenge to claim; this message does not check that it is in range.
        /// </summary>
        public int DailyChallengeIndex;

        public ClaimDailyChallengeMsg(object sender, int dailyChallengeIndex) : base(sender)
        {
            DailyChallengeIndex = dailyChallengeIndex;
        }

        public class Success : HappyMessageBase
        {
            public List<DailyChallengeData> DailyChallenges;
            public RewardData Reward;

            public Success(object sender, List<DailyChallengeData> dailyChallenges, RewardData reward) : base(sender)
            {
                DailyChallenges = dailyChallenges;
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
