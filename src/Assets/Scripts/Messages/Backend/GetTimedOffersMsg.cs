/*
 * Defines the messages for fetching timed offers tied to a CarConfig. The request holds the car,
 * Success holds the list of TimedOfferData, and Failure holds a text message. The car and the
 * offer list are properties with private setters, so they stay fixed once constructed.
 */
using Happy.Messages;
using System.Collections.Generic;

namespace Crashers
{
    public class GetTimedOffersMsg : HappyMessageBase
    {
        public class Success : HappyMessageBase
        {
            public Success(object sender, List<TimedOfferData> timedOffers)
                : base(sender)
            {
                this.TimedOffers = timedOffers;
            }

            public List<TimedOfferData> TimedOffers { get; private set; }
        }

        public class Failure : HappyMessageBase
        {
            /// <summary>
            /// Text describing the failure; the constructor accepts any string, including empty or
            /// null.
            /// </summary>
            public string Message;

            public Failure(object sender, string message)
                : base(sender)
            {
                this.Message = message;
            }
        }

        public static void _ForceAoT()
        {
            HappyMessengerHub messenger = null;
            messenger.Publish<GetTimedOffersMsg>(new GetTimedOffersMsg(null, null));
            messenger.Publish<Success>(new Success(null, null));
            messenger.Publish<Failure>(new Failure(null, string.Empty));

            messenger.Subscribe<GetTimedOffersMsg>((_) => { });
            messenger.Subscribe<Success>((_) => { });
            messenger.Subscribe<Failure>((_) => { });
        }

        public GetTimedOffersMsg(object sender, CarConfig carConfig) : base(sender)
        {
            this.CarConfig = carConfig;
        }

        public CarConfig CarConfig { get; private set; }
    }
}
