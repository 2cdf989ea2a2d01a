using Happy.Messages;

namespace Crashers
{
    /// <summary>
    /// The car health popup closed to let the player buy gold in the shop (ShopCategoryToJumpTo is set to gold).
    /// </summary>
    public class HealthPopupClosedMessage : HappyMessageBase
    {
        public HealthPopupClosedMessage(object sender) : base(sender)
        {
        }
    }
}
