/*
 * Defines the messages for marking daily challenges as seen: the request is built from its sender
 * alone, and Success and Failure carry only their senders.
 */
using Happy.Messages;

namespace Crashers
{
    public class MarkDailyChallengesAsSeenMsg : HappyMessageBase
    {
        public class Success : HappyMessageBase
        {
            public Success(object sender) : base(sender)
            {
            }
        }

        public class Failure : HappyMessageBase
        {
            public Failure(object sender)
                : base(sender)
            {
            }
        }

        public static void _ForceAoT()
        {
            HappyMessengerHub messenger = null;
            messenger.Publish<MarkDailyChallengesAsSeenMsg>(new MarkDailyChallengesAsSeenMsg(null));
            messenger.Publish<Success>(new Success(null));
            messenger.Publish<Failure>(new Failure(null));

            messenger.Subscribe<MarkDailyChallengesAsSeenMsg>((_) => { });
            messenger.Subscribe<Success>((_) => { });
            messenger.Subscribe<Failure>((_) => { });
        }

        /// <summary>
        /// The constructor sets neither field, so both stay 0 unless a caller assigns them after
        /// construction.
        /// </summary>
        public float PlayerImpactForce;
        public float EnemyImpactForce;

        public MarkDailyChallengesAsSeenMsg(object sender) : base(sender)
        {
        }
    }
}
