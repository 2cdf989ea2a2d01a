/*
 * Shop page with up to three pack elements. Init must run first: it creates the three short-code
 * slots, hides every element, wires the first three click events and fixes their z position to 0.
 * SetupElement fills a slot and shows its element, a click reports the slot's short code through
 * OnVirtualGoodSelected, and OnDestroy removes the click handlers.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Crashers
{
	public class UI_Shop_SinglePage : UI_Shop_PageBase
	{
		public List<UI_Shop_PackElement> PackElements;

		public List<string> ElementShortCodes;
		
		public override void Init()
		{	
			// Exactly three slots, so SetupElement or a click handler with an index above 2
			// throws.
			ElementShortCodes = new List<string>() { string.Empty, string.Empty, string.Empty };
			
			for(int i = 0; i < PackElements.Count; i++)
			{
				UI_Shop_PackElement packElement = PackElements[i];
				packElement.gameObject.SetActive(false);

				// Elements after the third stay hidden and get no click handler.
				switch (i)
				{
					case 0: 
						packElement.OnClick += Element1Clicked;
						break;
					
					case 1: 
						packElement.OnClick += Element2Clicked;
						break;
					
					case 2: 
						packElement.OnClick += Element3Clicked;
						break;
				}

				// fix the elements to a static z position in the UI
				Vector3 currPosition = packElement.transform.localPosition;
				currPosition.z = 0f;
				packElement.transform.localPosition = currPosition;
			}
		}

		protected override void OnDestroy()
		{
			DisconnectEvents();
		}

		void DisconnectEvents()
		{
			for(int i = 0; i < PackElements.Count; i++)
			{
				UI_Shop_PackElement packElement = PackElements[i];

				switch (i)
				{
					case 0: 
						packElement.OnClick -= Element1Clicked;
						break;
					
					case 1: 
						packElement.OnClick -= Element2Clicked;
						break;
					
					case 2: 
						packElement.OnClick -= Element3Clicked;
						break;
				}
			}
		}
		
		public override void SetupElement(int elementIndex, ShopPackData data, List<ShopPackData> packageList, Happy.UI.HappySpriteDictionary dictionary)
		{	
			ElementShortCodes[elementIndex] = data.VirtualGoodShortCode;
			PackElements[elementIndex].Setup(data, dictionary);
			PackElements[elementIndex].gameObject.SetActive(true);
		}

		public override void SetupElement(int elementIndex, IPowerItemInfo data, List<IPowerItemInfo> powerItemsList, Happy.UI.HappySpriteDictionary dictionary)
		{	
			// A power item has no virtual-good code, so clicking it reports the literal "INVALID".
			ElementShortCodes[elementIndex] = "INVALID";
			PackElements[elementIndex].Setup(data, dictionary);
			PackElements[elementIndex].gameObject.SetActive(true);
		}

		public override void UpdateUI()
		{
			foreach(var element in PackElements)
			{
				element.UpdateUI();
			}
		}
		
		private void Element1Clicked()
		{
			OnVirtualGoodSelected(ElementShortCodes[0]);
		}

		private void Element2Clicked()
		{
			OnVirtualGoodSelected(ElementShortCodes[1]);
		}

		private void Element3Clicked()
		{
			OnVirtualGoodSelected(ElementShortCodes[2]);
		}
		
		internal CanvasGroup GetTutorialArrowReference(int elementIndex)
		{
			// Exposes the element's arrow and buy button, with no bounds check on elementIndex.
			return PackElements[elementIndex].HighlightArrow;
		}

		internal Happy.UI.HappyButton GetBuyButtonReference(int elementIndex)
		{
			return PackElements[elementIndex].BuyButton;
		}

	}
}
