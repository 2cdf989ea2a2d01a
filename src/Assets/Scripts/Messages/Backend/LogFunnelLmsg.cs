/*
 * Defines the messages for logging one step of a funnel. The request carries the funnel name, a
 * numeric step id and a step name, Success and Failure carry only their senders, and Steps holds a
 * named step id constant.
 */
using Happy.Messages;

namespace Crashers
{
    public class LogFunnelMsg : HappyMessageBase
    {
        public static class Steps
        {
            public const int FIRST_PUP_BOUGHT = 56; // the "nuf" step before opening the crate (57)
        }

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

        public static void _ForceAOT()
        {
            HappyMessengerHub messenger = null;

            messenger.Publish<LogFunnelMsg>(new LogFunnelMsg(null, string.Empty, 0, string.Empty));
            messenger.Publish<Success>(new Success(null));
            messenger.Publish<Failure>(new Failure(null));

            messenger.Subscribe<LogFunnelMsg>((_) => { });
            messenger.Subscribe<Success>((_) => { });
            messenger.Subscribe<Failure>((_) => { });
        }

        /// <summary>
        /// Set by the constructor yet left public and writable; StepId can take a Steps constant
        /// such as FIRST_PUP_BOUGHT or any other int, since nothing limits its range.
        /// </summary>
        public string FunnelName;
        public int StepId;
        public string StepName;

        public LogFunnelMsg(object sender, string funnelName, int stepId, string stepName)
            : base(sender)
        {
            FunnelName = funnelName;
            StepId = stepId;
            StepName = stepName;
        }
    }
}
