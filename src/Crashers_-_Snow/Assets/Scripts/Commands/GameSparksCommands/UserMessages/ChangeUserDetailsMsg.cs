using Happy.Messages;

namespace Crashers
{
    /// <summary>
    /// Use this message to request changes to the current user's details
    /// </summary>
    public class ChangeUserDetailsMsg : HappyMessageBase
    {
        public string NewPassword;

        public ChangeUserDetailsMsg(object sender) : base(sender)
        {
        }

        public static void _ForceAoT()
        {
            HappyMessengerHub hub = null;
            hub.Publish<ChangeUserDetailsMsg>(new ChangeUserDetailsMsg(null));
            hub.Publish<ChangeUserDetailsMsg.Success>(new ChangeUserDetailsMsg.Success(null));
            hub.Publish<ChangeUserDetailsMsg.Failure>(new ChangeUserDetailsMsg.Failure(null));
            hub.Subscribe<ChangeUserDetailsMsg>(_ => { });
            hub.Subscribe<ChangeUserDetailsMsg.Success>(_ => { });
            hub.Subscribe<ChangeUserDetailsMsg.Failure>(_ => { });
        }

        /// <summary>
        /// Sent if GameSparks was successfully able to change the user's details
        /// </summary>
        public class Success : HappyMessageBase
        {
            public Success(object sender) : base(sender)
            {
            }
        }

        /// <summary>
        /// Sent if there was an error.
        /// </summary>
        public class Failure : HappyMessageBase
        {
            public Failure(object sender) : base(sender)
            {
            }
        }
    }
}
