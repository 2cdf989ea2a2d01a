/*
 * Extends the text-and-buttons popup with a list of sprite selectors. Init runs the base setup,
 * then gives every selector the popup's sprite dictionary and the sprite id at the same index.
 * Helpers let callers later change the body text, the first selector's sprite, a button label or a
 * highlight.
 */
using Happy;
using Happy.UI;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Crashers
{
	public class UIPopupButtonImage : UIPopupButtonText {

		[Inject]
		private IUnlockSystem<UnlockId> UnlockSystem;

		public Happy.UI.HappyText TxtContent;

		[SerializeField]
		public List<HappySpriteSelector> SpriteSelectors;

		public HappySpriteSelector SpriteSelector
		{
			get { return SpriteSelectors[0];}
		}

		public override void Init( PopupInfo popupInfo )
		{
			base.Init(popupInfo);
			
			SetupImages(popupInfo.SpriteDictionary, popupInfo.SpriteIds);
		}

		public void SetTextContent(string textContent)
		{
			TxtContent.text = textContent;
		}

		public void SetSprite(string imgId)
		{
			SpriteSelector.SetInstant(imgId);
		}

		public void SetButtonText(int index, string text)
		{
			// Writes the label straight onto the first HappyText found under the button at that
			// index.
			HappyButton btn = Buttons[index].GetComponentInChildren<HappyButton>();
			HappyText txt = btn.GetComponentInChildren<HappyText>();

			txt.text = text;
		}

		public void SetButtonHighlight(int index, bool shouldHighlight)
		{
			HappyButton btn = Buttons[index].GetComponentInChildren<HappyButton>();
			if(shouldHighlight)
				btn.Highlight(true);
			else
				btn.Unhighlight();
		}

		private void SetupImages(HappySpriteDictionary dic, List<string> spriteIds)
		{
			// spriteIds needs at least as many entries as SpriteSelectors, or the indexer throws
			// ArgumentOutOfRangeException.
			for(int i = 0; i < SpriteSelectors.Count; i++)
			{
				SpriteSelectors[i].IconDictionary = dic;
				SpriteSelectors[i].SetInstant(spriteIds[i]);
			}
		}
	}
}
