using Happy.Messages;

namespace Crashers
{
	/// <summary>
	/// The dark web's crafting popup opened.
	/// </summary>
	public class DarkWebCraftingPopupOpenedMsg : HappyMessageBase
	{
		public UIPopupTradeMaterialDialog CraftingPopup;

		public DarkWebCraftingPopupOpenedMsg(object sender, UIPopupTradeMaterialDialog craftingPopup) : base(sender)
		{
			CraftingPopup = craftingPopup;
		}
	}
}
