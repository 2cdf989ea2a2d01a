using Happy.Messages;

namespace Crashers
{
    /// <summary>
    /// The garage state was entered (for the tutorials).
    /// </summary>
    public class GarageStateEnteredMessage : HappyMessageBase
    {
        public string LoaderId;

        public GarageStateEnteredMessage(object sender, string loaderId) : base(sender)
        {
            LoaderId = loaderId;
        }
    }
}
