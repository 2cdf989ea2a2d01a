/*
 * Defines the messages for granting materials. The request and Success each carry a string-keyed
 * MaterialData dictionary, and Failure carries none. The request's field is writable after
 * construction, while Success's field is readonly, so the reply's reference is fixed once built.
 */
using Happy.Messages;
using System.Collections.Generic;

namespace Crashers
{
    public class GiveMaterialsMsg : HappyMessageBase
    {
        public class Success : HappyMessageBase
        {
            public readonly Dictionary<string, MaterialData> Materials;

            public Success(object sender, Dictionary<string, MaterialData> materials) : base(sender)
            {
                this.Materials = materials;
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
            messenger.Publish<GiveMaterialsMsg>(new GiveMaterialsMsg(null, null));
            messenger.Publish<Success>(new Success(null, null));
            messenger.Publish<Failure>(new Failure(null));

            messenger.Subscribe<GiveMaterialsMsg>((_) => { });
            messenger.Subscribe<Success>((_) => { });
            messenger.Subscribe<Failure>((_) => { });
        }

        public Dictionary<string, MaterialData> Materials;
        /// <summary>
        /// Stores the given dictionary reference without copying, so the caller and every holder of
        /// this message share the same entries.
        /// </summary>
        public GiveMaterialsMsg(object sender, Dictionary<string, MaterialData> materials) : base(sender)
        {
            this.Materials = materials;
        }
    }
}
