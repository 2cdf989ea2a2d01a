/*
 * Each time the popup is shown, it picks a sprite at random from PossibleImages, which must not be
 * empty.
 */
using Happy;
using UnityEngine;
using System;
using UnityEngine.UI;

namespace Crashers
{
	public class UIPopupMultiplayerShare : UIPopupSharable
	{
		public Sprite[] PossibleImages;
		public Image MainImage;

		public override void Show()
		{
			MainImage.sprite = PossibleImages[UnityEngine.Random.Range (0, PossibleImages.Length)];
			
			base.Show();
		}
	}
}
