using Happy.Messages;

namespace Crashers
{
    /// <summary>
    /// The player starts a race from the zone map.
    /// </summary>
    public class EnterRaceMessage : HappyMessageBase
    {
        public EnterRaceMessage(object sender) : base(sender)
        {
        }
    }
}
