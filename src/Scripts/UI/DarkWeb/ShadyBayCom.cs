/*
 * Darkweb tab for trading materials. Show pairs each list element with the material balance entry
 * at the same position and with all material offers, and subscribes ShowTradeDialog to each
 * element's trade request. Hide removes those handlers, disposes the elements and deactivates the
 * tab. A trade request opens the MaterialTradeDialog popup with both materials and the first offer
 * matching the chosen material. UpdateUI is passed as the popup callback and refreshes every
 * material's amount and icon color.
 */
using System.Collections.Generic;
using Fraction;
using Happy.Extensions;
using Happy.Feedback_;
using Happy.Messages;
using Happy.Storage;
using System.Linq;
using UnityEngine;
using Zenject;
using Crashers.GameStates.Menu;
using Feedback = Happy.Feedback_.Feedback;

/// <summary>
/// Provides functionality for the material trade in the Darkweb.
/// </summary>
namespace Crashers.UI.DarkWeb {
	public class ShadyBayCom : MonoBehaviour, IUITab {

		private const string LOG_TAG = "ShadyBayCom";
		
		[SerializeField] private List<UI_MaterialListElement> MaterialListElements;

		//injected SR
		[Inject] private IHappyMessengerHub MessageHub;
		[Inject] private IBalanceDataProvider BalanceDataProvider;
		[Inject] private UserAccount UserAccount;
		[Inject] private IPopupSystem PopupSystem;
		
		public List<DarkwebMaterialOfferData> MaterialOfferData {
			set { m_materialOfferData = value; }
		}
		List<DarkwebMaterialOfferData> m_materialOfferData = new List<DarkwebMaterialOfferData>();

		public void Show() {
			this.gameObject.SetActive(true);

			// Order follows the balance dictionary's Values, and the array needs at least as many
			// entries as there are list elements. Each Show adds handlers again, so every Show
			// needs a matching Hide to keep one handler per element.
			MaterialBalanceData[] materialDatas = this.BalanceDataProvider.MaterialFrontendData.MaterialBalanceData.Values.ToArray();
			for(int i = 0; i < MaterialListElements.Count; ++i) {
				MaterialListElements[i].Setup(materialDatas[i], m_materialOfferData);
				MaterialListElements[i].OnShowMaterialTradingDialog += this.ShowTradeDialog;
			}
		}

		#region Material Trade Dialog
		private void ShowTradeDialog(UI_Material prevMaterial, UI_Material chosenMaterial) {
			PopupInfo popupInfo = this.PopupSystem.GetPredefinedPopupInfo("MaterialTradeDialog");
			popupInfo.MaterialsData = new List<SingleMaterialInfo>() {
				prevMaterial.MaterialData,
				chosenMaterial.MaterialData
			};
			//Find the appropriate trade offer
			foreach(DarkwebMaterialOfferData offerData in m_materialOfferData) {
				if(offerData.MaterialId == chosenMaterial.MaterialData.Id) {
					Debug.LogError("Found a material offer for " + offerData.MaterialId + "!");
					popupInfo.MaterialOfferData = offerData;
					break;
				}
			}
			this.PopupSystem.ShowPopup<MenuStateId>(popupInfo, MenuStateId.DarkWeb, null, UpdateUI);
		}
		
		private void UpdateUI() {
			foreach(UI_MaterialListElement materialListElement in MaterialListElements) {
				materialListElement.Materials.ForEach((material) => {
					material.UpdateAmountUI();
					material.UpdateIconColor();
				});
			}
		}
		#endregion

		public void Hide() {
			foreach(UI_MaterialListElement materialListElement in MaterialListElements) {
				materialListElement.OnShowMaterialTradingDialog -= this.ShowTradeDialog;
				materialListElement.Dispose();
			}
			this.gameObject.SetActive(false);
		}	
	}
}
