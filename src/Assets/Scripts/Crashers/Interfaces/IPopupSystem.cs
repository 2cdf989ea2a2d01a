/*
 * Shows popups by id or by PopupInfo, optionally tied to a target state id, and looks up
 * predefined PopupInfo by id. The ready and closed callbacks are optional and default to null.
 */
using System;

namespace Crashers
{
	public interface IPopupSystem
	{
		PopupInfo GetPredefinedPopupInfo(string popupId);

		void ShowPopup(string popupId, Action<UIPopupBase> onPopupReady = null, Action onPopupClosed = null);

		void ShowPopup<TTargetStateId>(string popupId, TTargetStateId stateId, Action<UIPopupBase> onPopupReady = null, Action onPopupClosed = null) where TTargetStateId : IConvertible;

		void ShowPopup<TTargetStateId>( PopupInfo popupInfo, TTargetStateId stateId, Action<UIPopupBase> onPopupReady = null, Action onPopupClosed = null ) where TTargetStateId : IConvertible;
	}
}
