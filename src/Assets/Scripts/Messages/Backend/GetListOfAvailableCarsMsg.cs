/*
 * Defines the messages for asking which cars are available, all passed through HappyMessengerHub
 * by type. The request carries only its sender, Success carries the resulting CarConfig list, and
 * Failure carries nothing beyond its sender.
 */
using System.Collections.Generic;
using Happy.Messages;

namespace Crashers
{
    public class GetListOfAvailableCarsMsg : HappyMessageBase
    {
        public class Success : HappyMessageBase
        {
            public List<CarConfig> ListOfAvailableCars;

            public Success(object sender, List<CarConfig> carConfigList)
                : base(sender)
            {
                // Keeps the caller's list reference rather than a copy, so any later change to
                // that list shows through this field.
                this.ListOfAvailableCars = carConfigList;               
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
        /// Names Publish and Subscribe for each of the three types so ahead-of-time builds have
        /// those generic instantiations; messenger is null, so running this would throw.
        /// </summary>
        public static void _ForceAoT()
        {
            HappyMessengerHub messenger = null;
            messenger.Publish<GetListOfAvailableCarsMsg>(new GetListOfAvailableCarsMsg(null));
            messenger.Publish<Success>(new Success(null, null));
            messenger.Publish<Failure>(new Failure(null));

            messenger.Subscribe<GetListOfAvailableCarsMsg>((_) => { });
            messenger.Subscribe<Success>((_) => { });
            messenger.Subscribe<Failure>((_) => { });
        }
        public GetListOfAvailableCarsMsg(object sender)
            : base(sender)
        {

        }
    }
}
