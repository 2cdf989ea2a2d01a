/*
 * Bundles a PopupInfo with the ready and hidden callbacks for one show request.
 */
using System;

namespace Crashers
{
	public class PopupRequest
	{
		public PopupInfo	PopupInfo;

		public Action<UIPopupBase> OnPopupReady { get; set; }
		
		public Action OnPopupHidden { get; set; }
	}
}
