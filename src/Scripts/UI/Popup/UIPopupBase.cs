/*
 * Base for popups. Init publishes a PopupOpenMessage, sets the title id, keeps the PopupInfo and
 * plays a sound chosen by its type. Close plays the close sound and raises OnClosePopup, which
 * GenericPopupState turns into a close request for its state.
 */
using Happy;
using Happy.Localization;
using Happy.Messages;
using Happy.Notification;
using System;
using UnityEngine;
using Zenject;

namespace Crashers
{
	public class UIPopupBase : UIScreen {

		/// <summary>
		/// Starts as an empty delegate so Close can raise it without a null check when no handler
		/// was added.
		/// </summary>
		public event Action OnClosePopup = () => { };
		
		[Inject]
		protected IHappyMessengerHub MessengerHub;

		[Inject]
		private IAudioController AudioController;

		[SerializeField]
		public LocalizedText	Title;
		private PopupInfo		OriginalInfo;
		private bool AlreadyClosing =false;
		
		public virtual void Init( PopupInfo popupInfo )
		{
			MessengerHub.Publish<PopupOpenMessage>(new PopupOpenMessage(this,this));
			if ( Title != null )
			{
				Title.TextID = popupInfo.TitleId;
			}
			
			OriginalInfo = popupInfo;
			
			PlayShowSound(OriginalInfo);
		}

		private void PlayShowSound(PopupInfo popupInfo)
		{
			// Types other than Error and Normal play no sound.
			switch(popupInfo.Type)
			{
			case PopupInfo.PopupType.Error:
				AudioController.Play( AudioItems.UI_Error );
				break;
			case PopupInfo.PopupType.Normal:
				AudioController.Play( AudioItems.UI_Window_Slide_In );
				break;
			}
		}

		[ContextMenu("Close")]
		public virtual void Close()
		{
			// AlreadyClosing is never reset, so a second Close on this instance, for example from
			// a button and then the context menu, is ignored.
			if(AlreadyClosing)
				return;

			// A Close before Init has no PopupInfo, so no sound plays but the event still fires.
			if (OriginalInfo != null)
			{
				PlayCloseSound(OriginalInfo);
			}

			AlreadyClosing = true;

			OnClosePopup();
		}

		private void PlayCloseSound(PopupInfo popupInfo)
		{
			switch(popupInfo.Type)
			{
			case PopupInfo.PopupType.Error:
				AudioController.Play( AudioItems.UI_Window_Slide_Out );
				break;
			case PopupInfo.PopupType.Normal:
				AudioController.Play( AudioItems.UI_Window_Slide_Out );
				break;
			}
		}

	}
}
