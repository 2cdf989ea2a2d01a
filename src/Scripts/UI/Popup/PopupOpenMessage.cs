/*
 * Message carrying the popup instance that opened, for any listener of popup openings.
 */
using Happy.Messages;

namespace Crashers
{
	/// <summary>
	/// A popup opened.
	/// </summary>
	public class PopupOpenMessage : HappyMessageBase
	{
		public UIPopupBase Popup;

		public PopupOpenMessage(object sender, UIPopupBase popup) : base(sender)
		{
			Popup = popup;
		}
	}
}
