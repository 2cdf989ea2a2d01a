/*
 * Message that hands on the PopupInfo of a closed popup, with its sender passed to the message
 * base.
 */
using Happy.Messages;

namespace Crashers
{
	/// <summary>
	/// A popup closed.
	/// </summary>
	public class PopupClosedMessage : HappyMessageBase
	{
		public PopupInfo PopupInfo;

		public PopupClosedMessage(object sender, PopupInfo popupInfo) : base(sender)
		{
			PopupInfo = popupInfo;
		}
	}
}
