/*
 * Creates game states by id, or a generic popup state wired to close, ready and hidden callbacks.
 */
using System;

namespace Crashers
{
	public interface IGameStateFactory<TStateId> where TStateId : IConvertible
	{
		IGameState<TStateId> Create(TStateId stateId);
		IGameState<TStateId> CreateGenericPopupState(PopupInfo popupInfo, Action<GenericPopupState<TStateId>> onClosePopup, Action<UIPopupBase> onPopupReady, Action onPopupHidden);
	}
}
