using System;
using Happy.Localization;
using Happy.UI;
using UnityEngine;
using Zenject;

namespace Crashers
{
	/// <summary>
	/// One slot of a garage (UI_Garage, UI_ZoneMap_CarSelect): a car of the player, the selected car,
	/// a free place to buy a car, or a slot not used. A click hands the slot to the screen.
	/// </summary>
	public class UI_GarageSlot : MonoBehaviour
	{
		private const string CAR_IMAGE_POSTFIX = "_S";

		[Inject]
		private UserAccount UserAccount;

		public HappyButton Button;
		public HappySpriteSelector CarImage;
		public LocalizedText CarName;
		public GameObject CarPanel;
		public GameObject SelectedMarker;
		public GameObject PurchasePanel;
		public GameObject NotUsedPanel;
		public GameObject LowHealthWarning;

		public event Action<Garage.Slot> OnGarageSlotClicked = slot => { };

		private Garage.Slot Slot;

		private void Awake()
		{
			Button.onClick.AddListener(Click);
		}

		private void OnDestroy()
		{
			Button.onClick.RemoveListener(Click);
		}

		public void UpdateView(Garage.Slot slot)
		{
			UpdateView(slot, 0);
		}

		/// <summary>
		/// Shows the slot; a car slot warns when the player's car health is below the health the race needs.
		/// </summary>
		public void UpdateView(Garage.Slot slot, int requiredCarHealth)
		{
			Slot = slot;

			bool hasCar = slot.State == Garage.Slot.EState.Used || slot.State == Garage.Slot.EState.Selected;
			CarPanel.SetActive(hasCar);
			SelectedMarker.SetActive(slot.State == Garage.Slot.EState.Selected);
			PurchasePanel.SetActive(slot.State == Garage.Slot.EState.PurchasePossible);
			NotUsedPanel.SetActive(slot.State == Garage.Slot.EState.NotUsed);
			Button.interactable = slot.State != Garage.Slot.EState.NotUsed;

			if (hasCar)
			{
				CarImage.SetInstant(slot.Car.AssetId + CAR_IMAGE_POSTFIX);
				CarName.TextID = slot.Car.CarId;
			}

			LowHealthWarning.SetActive(hasCar && requiredCarHealth > 0 && UserAccount.PlayerHealth.UpdatedCurrentHealth < requiredCarHealth);
		}

		private void Click()
		{
			if (Slot != null)
			{
				OnGarageSlotClicked(Slot);
			}
		}
	}
}
