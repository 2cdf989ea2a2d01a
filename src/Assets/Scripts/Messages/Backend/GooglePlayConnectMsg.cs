/*
 * Defines the messages for connecting to Google Play: the request carries only its sender, Success
 * returns a user id string, and Failure returns nothing.
 */
using Happy.Messages;

namespace Crashers
{
    public class GooglePlayConnectMsg : HappyMessageBase
    {
        public class Success : HappyMessageBase
        {
            public string UserId;

            /// <summary>
            /// The id is stored as given, with no check for null or empty.
            /// </summary>
            public Success(object sender, string userId)
                : base(sender)
            {
                UserId = userId;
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
        /// Passes string.Empty and nulls only to form valid constructor calls for each type's
        /// Publish and Subscribe references; messenger is null, so invoking this would throw.
        /// </summary>
        public static void _ForceAoT()
        {
            HappyMessengerHub messenger = null;
            messenger.Publish<GooglePlayConnectMsg>(new GooglePlayConnectMsg(null));
            messenger.Publish<Success>(new Success(null, string.Empty));
            messenger.Publish<Failure>(new Failure(null));

            messenger.Subscribe<GooglePlayConnectMsg>((_) => { });
            messenger.Subscribe<Success>((_) => { });
            messenger.Subscribe<Failure>((_) => { });
        }

        public GooglePlayConnectMsg(object sender)
            : base(sender)
        {

        }
    }
}
