/*
 * Turns popup ids into requests to the game state machine. An id is resolved to a PopupInfo from a
 * dictionary asset loaded lazily from Resources. That PopupInfo is wrapped in a PopupRequest with
 * the caller's callbacks and published as a GotoGSMState message for the target state, which
 * defaults to Root. Showing the popup is left to whatever subscribes to that message. When the
 * popup is hidden, the caller's close callback runs first and then a PopupClosedMessage is
 * published.
 */
using Happy.Messages;
using System;
using Happy;
using UnityEngine;

namespace Crashers
{
	using GameStates;

	/// @ingroup GameSystem
	public class PopupSystem : IPopupSystem
	{
		private HappyPopupDictionary	_PopupDictionary;

		private IHappyMessengerHub MessengerHub;

		public PopupSystem( IHappyMessengerHub messengerHub )
		{
			MessengerHub = messengerHub;
		}

		private HappyPopupDictionary PopupDictionary
		{
			get
			{
				// The dictionary is loaded on first use and cached. If no CrashersPopups asset
				// exists, Resources.Load returns null and the first lookup fails.
				if ( _PopupDictionary == null )
				{
					_PopupDictionary = Resources.Load<HappyPopupDictionary>("CrashersPopups");
				}

				return _PopupDictionary;
			}
		}

		public PopupInfo GetPredefinedPopupInfo( string popupId )
		{
			// Unknown ids throw MissingReferenceException, so both id-based ShowPopup overloads
			// fail before any message is published.
			if ( !PopupDictionary.HasPopup( popupId ) )
			{
				throw new MissingReferenceException("No popup with id'" + popupId + "' defined!");
			}

			return PopupDictionary.GetPopup( popupId );
		}

		public void ShowPopup( string popupId, Action<UIPopupBase> onPopupReady = null, Action onPopupClosed = null )
		{
			ShowPopup( popupId, RootStateId.Root, onPopupReady, onPopupClosed );
		}

		public void ShowPopup<TTargetStateId>( string popupId, TTargetStateId stateId, Action<UIPopupBase> onPopupReady = null, Action onPopupClosed = null ) where TTargetStateId : IConvertible
		{
			var popupInfo = GetPredefinedPopupInfo( popupId );
			ShowPopup( popupInfo, stateId, onPopupReady, onPopupClosed );
		}

		public void ShowPopup<TTargetStateId>( PopupInfo popupInfo, TTargetStateId stateId, Action<UIPopupBase> onPopupReady = null, Action onPopupClosed = null ) where TTargetStateId : IConvertible
		{
			var popupRequest = new PopupRequest();
			popupRequest.PopupInfo = popupInfo;
			popupRequest.OnPopupReady = onPopupReady;
			popupRequest.OnPopupHidden = () => 
			{
				// The caller's callback is optional, but the closed message is published either
				// way.
				if( onPopupClosed != null )
					onPopupClosed();

				var msg = new PopupClosedMessage(this,popupInfo);
				MessengerHub.Publish<PopupClosedMessage>(msg);
			};
			ShowPopup( popupRequest, stateId );
		}

		private void ShowPopup<TTargetStateId>( PopupRequest popupRequest, TTargetStateId stateId ) where TTargetStateId : IConvertible
		{
			var msg = new GotoGSMState<TTargetStateId> ( this, stateId, popupRequest, false, false );
			MessengerHub.Publish<GotoGSMState<TTargetStateId>>( msg );
		}

		public static void _ForceAoT() 
		{
		}
	}
}
