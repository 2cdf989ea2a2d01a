using Happy.Messages;

namespace Crashers
{
    /// <summary>
    /// Shows or hides the shop's special offer in the top bar.
    /// </summary>
    public class HideShopSpecialOfferMsg : HappyMessageBase
    {
        public bool IsVisible;

        public HideShopSpecialOfferMsg(object sender, bool isVisible) : base(sender)
        {
            IsVisible = isVisible;
        }
    }
}
