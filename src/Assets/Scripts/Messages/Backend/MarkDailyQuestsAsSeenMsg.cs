/*
 * Defines the messages for marking daily quests as seen: the request, Success and Failure each
 * carry only their sender, so subscribers act on the message type alone.
 */
using Happy.Messages;

namespace Crashers
{
    public class MarkDailyQuestsAsSeenMsg : HappyMessageBase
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

        /// <summary>
        /// References Publish and Subscribe for all three types to give ahead-of-time builds those
        /// generic instantiations; with messenger null, a call would throw.
        /// </summary>
        public static void _ForceAoT()
        {
            HappyMessengerHub messenger = null;
            messenger.Publish<MarkDailyQuestsAsSeenMsg>(new MarkDailyQuestsAsSeenMsg(null));
            messenger.Publish<Success>(new Success(null));
            messenger.Publish<Failure>(new Failure(null));

            messenger.Subscribe<MarkDailyQuestsAsSeenMsg>((_) => { });
            messenger.Subscribe<Success>((_) => { });
            messenger.Subscribe<Failure>((_) => { });
        }

        public MarkDailyQuestsAsSeenMsg(object sender) : base(sender)
        {
        }
    }
}
