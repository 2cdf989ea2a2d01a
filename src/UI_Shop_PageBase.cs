/*
 * Base shop page that raises a short-code callback when a good is chosen and has empty overridable
 * setup hooks for shop packs and power items.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Happy.UI;

namespace Crashers
{
	public class UI_Shop_PageBase : UI_SinglePage
	{
		public Action<string> OnVirtualGoodSelected = delegate(string shortCode) {};

		public virtual void SetupElement(int elementIndex, ShopPackData data, List<ShopPackData> packageList, HappySpriteDictionary dictionary)
		{}

		public virtual void SetupElement(int _elementCounter, IPowerItemInfo data, List<IPowerItemInfo> powerItemsList, HappySpriteDictionary dictionary)
		{}
	}
}
