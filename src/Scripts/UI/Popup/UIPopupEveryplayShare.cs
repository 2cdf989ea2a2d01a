/*
 * Popup whose share button shows the Everyplay handler's thumbnail and can open the sharing modal.
 */
using Happy;
using Happy.Notification;
using Happy.UI;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Crashers
{
	public class UIPopupEveryplayShare : UIPopupButtonText {

		[Inject]
		private IEveryplayHandler EveryplayHandler;

		public HappyImage ShareButtonImg;

		/// <summary>
		/// Runs after injection, so EveryplayHandler is set. The image is made opaque white whether
		/// or not a thumbnail exists.
		/// </summary>
		[PostInject]
		private void UpdateEveryplaySprite()
		{
			var thumbnail = EveryplayHandler.GetThumbnail();

			if(thumbnail != null)
				ShareButtonImg.sprite = thumbnail;

			ShareButtonImg.color = new Color(1f,1f,1f,1f);
		}

		public void ShowEveryplayOverlay()
		{
			EveryplayHandler.StartSharingModal();
		}

	}
}
