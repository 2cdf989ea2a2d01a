using Happy.Messages;

namespace Crashers
{
    /// <summary>
    /// The player pressed a currency icon of the top bar: the shop shows that currency's page.
    /// </summary>
    public class ShopTopCurrencyIconPressedMessage : HappyMessageBase
    {
        public ShopTopCurrencyIconPressedMessage(object sender) : base(sender)
        {
        }
    }
}
