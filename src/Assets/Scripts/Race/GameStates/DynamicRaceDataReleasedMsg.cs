using Happy.Messages;

namespace Crashers
{
    /// <summary>
    /// The data of the race just run is released.
    /// </summary>
    public class DynamicRaceDataReleasedMsg : HappyMessageBase
    {
        public DynamicRaceDataReleasedMsg(object sender) : base(sender)
        {
        }
    }
}
