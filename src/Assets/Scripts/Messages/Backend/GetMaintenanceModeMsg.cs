/*
 * Defines the messages for querying maintenance mode through HappyMessengerHub: a request with no
 * data, a Success reporting a flag plus a GSData payload, and a Failure with no data.
 */
using Happy.Messages;
using UnityEngine;
using GameSparks.Core;

namespace Crashers
{
    public class GetMaintenanceModeMsg : HappyMessageBase 
    {
        public class Success : HappyMessageBase
        {
            /// <summary>
            /// Holds whatever flag the publisher of Success passed in; Message travels alongside it
            /// as GSData, and the constructor checks neither value, so Message can be null.
            /// </summary>
            public bool Maintenance;
            public GSData Message;

            public Success(object sender, bool maintenance, GSData message)
                : base(sender)
            {
                this.Maintenance = maintenance;
                this.Message = message;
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
            messenger.Publish<GetMaintenanceModeMsg>(new GetMaintenanceModeMsg(null));
            messenger.Publish<Success>(new Success(null, false, null));
            messenger.Publish<Failure>(new Failure(null));

            messenger.Subscribe<GetMaintenanceModeMsg>((_) => { });
            messenger.Subscribe<Success>((_) => { });
            messenger.Subscribe<Failure>((_) => { });
        }

        public GetMaintenanceModeMsg(object sender) : base(sender)
        {

        }
    }
}
