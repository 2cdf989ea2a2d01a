using Happy.Messages;

namespace Crashers
{
    /// <summary>
    /// The upgrade state was entered (for the tutorials).
    /// </summary>
    public class UpgradeStateEnteredMessage : HappyMessageBase
    {
        public string LoaderId;

        public UpgradeStateEnteredMessage(object sender, string loaderId) : base(sender)
        {
            LoaderId = loaderId;
        }
    }
}
