/*
 * A request message that names the zone to buy; it declares no Success reply, only a Failure whose
 * LocaId string goes to whoever listens for it.
 */
using Happy.Messages;

namespace Crashers
{
    /// <summary>
    /// Buys a zone (BuyZoneCommand).
    /// </summary>
    public class BuyZoneMessage : HappyMessageBase
    {
        public string ZoneId;

        public BuyZoneMessage(object sender, string zoneId) : base(sender)
        {
            ZoneId = zoneId;
        }

        public class Failure : HappyMessageBase
        {
            public string LocaId;

            public Failure(object sender, string locaId) : base(sender)
            {
                LocaId = locaId;
            }
        }
    }
}
