using System;
using System.Collections.Generic;
using System.Linq;
using Happy.Localization;
using Happy.UI;
using UnityEngine;

namespace Crashers.UI.DarkWeb {
	/// <summary>
	/// One material kind in ShadyBayCom's list: its materials from the most common to the rarest. A tap on a material
	/// asks to trade the one before it (the next commoner) for it; material offers of the dark web are shown in the
	/// trade dialog.
	/// </summary>
	public class UI_MaterialListElement : MonoBehaviour, IDisposable {

		public LocalizedText Title;
		public List<UI_Material> Materials;
		public List<HappyButton> MaterialButtons;

		public event Action<UI_Material, UI_Material> OnShowMaterialTradingDialog = (prevMaterial, chosenMaterial) => { };

		public void Setup(MaterialBalanceData materialData, List<DarkwebMaterialOfferData> materialOffers) {
			Title.TextID = materialData.LocaId;

			List<SingleMaterialInfo> materials = materialData.Materials.Values.OrderBy(material => material.Rarity).ToList();
			for(int i = 0; i < Materials.Count && i < materials.Count; ++i) {
				Materials[i].Setup(materials[i]);

				MaterialButtons[i].onClick.RemoveAllListeners();
				MaterialButtons[i].interactable = i > 0;
				if(i > 0) {
					UI_Material prevMaterial = Materials[i - 1];
					UI_Material chosenMaterial = Materials[i];
					MaterialButtons[i].onClick.AddListener(() => OnShowMaterialTradingDialog(prevMaterial, chosenMaterial));
				}
			}
		}

		public void Dispose() {
			MaterialButtons.ForEach(button => button.onClick.RemoveAllListeners());
		}
	}
}
