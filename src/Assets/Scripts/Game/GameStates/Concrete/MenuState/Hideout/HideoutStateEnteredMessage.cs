using Happy.Messages;

namespace Crashers
{
    /// <summary>
    /// The hideout overview state was entered (for the tutorials).
    /// </summary>
    public class HideoutStateEnteredMessage : HappyMessageBase
    {
        public string LoaderId;

        public HideoutStateEnteredMessage(object sender, string loaderId) : base(sender)
        {
            LoaderId = loaderId;
        }
    }
}
