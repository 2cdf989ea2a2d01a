/*
 * Wraps one popup as a game state. Load asks the asset provider to load the popup's asset under
 * the popup's loader id. Enter fetches the active UI for that same id, initializes it with the
 * stored PopupInfo and routes its close event to the onClosePopup callback. Exit unloads by the
 * same id, then fires the hidden callback. Leave, Pause, Resume and EnterComplete do nothing.
 */
using Happy;
using System;

namespace Crashers
{
	public class GenericPopupState<StateId> : IGameState<StateId> where StateId : IConvertible
	{
		public StateId Id { get; private set; }
		public string LoaderId { get; private set; }
		public string ForcedScreenOrderId { get; private set;}
		private string AssetId;
		private PopupInfo		PopupInfo;
		private Action<UIPopupBase>    OnPopupReady;
		private Action                 OnPopupHidden;

		private IAssetProvider	AssetProvider;
		private IUISystem		UISystem;
		private Action<GenericPopupState<StateId>> OnClosePopup = null;

		public GenericPopupState( IAssetProvider assetProvider,
		                          IUISystem uiSystem,
		                          StateId stateId,
		                          PopupInfo popupInfo,
		                          Action<GenericPopupState<StateId>> onClosePopup,
		                          Action<UIPopupBase> onPopupReady,
		                          Action OnPopupHidden)
		{
			this.PopupInfo = popupInfo;
			AssetProvider = assetProvider;
			UISystem = uiSystem;
			Id = stateId;
			LoaderId = popupInfo.Id;
			AssetId = popupInfo.AssetId;
			this.OnPopupReady = onPopupReady;
			this.OnPopupHidden = OnPopupHidden;
			OnClosePopup = onClosePopup;
			ForcedScreenOrderId = this.PopupInfo.TargetLoaderId;
		}

		public Foundation.Task Enter( StateId oldStateId )
		{
			// The `as` cast yields null when the active UI is not a UIPopupBase, and Init would
			// then throw a NullReferenceException.
			var uipopup = UISystem.GetActiveUIForState( LoaderId ) as UIPopupBase;
			uipopup.Init( PopupInfo );
			uipopup.OnClosePopup+= () => 
				{
					// This state is passed, not the UI, so the callback's owner can tell which
					// popup state asked to close.
					OnClosePopup( this );
				};

			if ( OnPopupReady != null )
			{
				OnPopupReady( uipopup );
			}
			// Enter finishes synchronously, so an already-empty task is returned.
			return Foundation.Task.EmptyTask;
		}

		public void Exit()
		{
			// Unloads by the loader id used in Load before the hidden callback runs.
			AssetProvider.UnloadByLoaderId( LoaderId );

			if ( OnPopupHidden != null )
			{
				OnPopupHidden();
			}
		}

		public Foundation.Task Leave()
		{
			return Foundation.Task.EmptyTask;
		}

		public Foundation.Task Load()
		{
			return AssetProvider.LoadAssetAsync( AssetId, LoaderId );
		}

		public void Pause()
		{
		}

		public void Resume()
		{
		}

		public void EnterComplete()
		{
		}
	}
}
