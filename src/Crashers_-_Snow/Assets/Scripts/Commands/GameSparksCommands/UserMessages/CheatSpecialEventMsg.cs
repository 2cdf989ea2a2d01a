using GameSparks.Api.Messages;
using Happy.Messages;

namespace Crashers
{
    /// <summary>
    /// Message used to inform the client of information regarding
    /// an upcoming limited: time special event.
    /// </summary>
    public class CheatSpecialEventMsg : HappyMessageBase
    {
        public CheatSpecialEventMsg(object sender) : base(sender)
        {
        }

        /// <summary>
        /// Sent if we have successfully uploaded the data to the server.
        /// </summary>
        public class Success : HappyMessageBase
        {
            public Success(object sender) : base(sender)
            {
            }
        }

        /// <summary>
        /// Sent if there was an error
        /// </summary>
        public class Failure : HappyMessageBase
        {
            public Failure(object sender, string error) : base(sender)
            {
                Error = error;
            }

            /// <summary>
            /// Holds the CheatError text taken from the failed response.
            /// </summary>
            public string Error { get; set; }
        }
    }
}
