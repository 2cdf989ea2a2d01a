/*
 * Text-and-buttons popup that fills every sprite selector from the popup's sprite ids after the
 * base setup. It then overwrites the first selector with a key chosen at random from the whole
 * sprite dictionary.
 */
using Happy;
using Happy.UI;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Crashers
{
	public class UIPopupNoWay : UIPopupButtonText {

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
			
			var random = new System.Random();
			// Next(count) returns 0 to count-1, so three keys give index 0, 1 or 2. The dictionary
			// therefore needs at least one key.
			int index = random.Next(popupInfo.SpriteDictionary.GetKeys().Count);
			var key = popupInfo.SpriteDictionary.GetKeys()[index];

			// This replaces whatever SetupImages put into the first selector.
			SpriteSelector.SetInstant(key);

			// Make sure that the DARKWEB button is disabled until the character has been hacked.
			if(!this.UnlockSystem.IsUnlocked(UnlockId.DarkwebUnlocked))
			{
				Buttons[0].interactable = false;
			}
		}

		public void SetButtonText(int index, string text)
		{
			HappyButton btn = Buttons[index].GetComponentInChildren<HappyButton>();
			HappyText txt = btn.GetComponentInChildren<HappyText>();
			
			txt.text = text;
		}
		
		private void SetupImages(HappySpriteDictionary dic, List<string> spriteIds)
		{
			for(int i = 0; i < SpriteSelectors.Count; i++)
			{
				SpriteSelectors[i].IconDictionary = dic;
				// spriteIds needs an entry for every selector index.
				SpriteSelectors[i].SetInstant(spriteIds[i]);
			}
		}
	}
}
