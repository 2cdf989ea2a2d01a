/*
 * Defines the messages for loading zone data through HappyMessengerHub: a request with no data, a
 * Success carrying zones keyed by string, and a Failure with no payload.
 */
using System.Collections.Generic;
using Happy.Messages;

namespace Crashers
{
    public class GetZonesDataMsg : HappyMessageBase
    {
        public class Success : HappyMessageBase
        {
            /// <summary>
            /// Holds the dictionary reference given to the constructor, not a copy, and may be
            /// null; indexing it with a missing key throws KeyNotFoundException.
            /// </summary>
            public Dictionary<string, ZoneInfo> Zones;

            public Success(object sender, Dictionary<string, ZoneInfo> zones)
                : base(sender)
            {
                this.Zones = zones;               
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
            messenger.Publish<GetZonesDataMsg>(new GetZonesDataMsg(null));
            messenger.Publish<Success>(new Success(null, null));
            messenger.Publish<Failure>(new Failure(null));

            messenger.Subscribe<GetZonesDataMsg>((_) => { });
            messenger.Subscribe<Success>((_) => { });
            messenger.Subscribe<Failure>((_) => { });
        }

        public GetZonesDataMsg(object sender)
            : base(sender)
        {

        }
    }
}
