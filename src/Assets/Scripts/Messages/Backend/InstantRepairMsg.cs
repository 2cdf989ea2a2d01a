/*
 * Defines the messages for an instant repair of a car: the request holds the CarConfig to repair,
 * and Success and Failure carry only their senders. The outer class is internal, so only its own
 * assembly can publish or subscribe with it.
 */
using Happy.Messages;

namespace Crashers
{
    internal class InstantRepairMsg : HappyMessageBase
    {
        public class Success : HappyMessageBase
        {
            public Success(object sender)
                : base(sender)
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
            messenger.Publish<InstantRepairMsg>(new InstantRepairMsg(null, null));
            messenger.Publish<Success>(new Success(null));
            messenger.Publish<Failure>(new Failure(null));

            messenger.Subscribe<InstantRepairMsg>((_) => { });
            messenger.Subscribe<Success>((_) => { });
            messenger.Subscribe<Failure>((_) => { });
        }

        /// <summary>
        /// Car is fixed at construction by its private setter; null is accepted.
        /// </summary>
        public InstantRepairMsg(object sender, CarConfig car) : base(sender)
        {
            Car = car;
        }

        public CarConfig Car { get; private set; }
    }
}
