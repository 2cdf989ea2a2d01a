using System;
using Happy.Localization;
using Happy.UI;
using UnityEngine;
using Zenject;

namespace Crashers
{
	/// <summary>
	/// One slot of a garage (UI_Garage, UI_ZoneMap_CarSelect): a car of the player, the car selected, the place of a
	/// car still to buy, or a slot not used. A tap on the slot hands it to the screen.
	/// </summary>
	public class UI_GarageSlot : MonoBehaviour
	{
		private const string CAR_IMAGE_POSTFIX = "_S";

		[Inject] private UserAccount UserAccount;

		public HappyButton Button;
		public GameObject CarPanel;
		public LocalizedText CarName;
		public HappySpriteSelector CarImage;
		public GameObject SelectedMarker;
		public GameObject PurchasePanel;
		public UI_HighlightStar HighlightStar;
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

		// A car's slot warns when the player's car health is below the health the race needs.
		public void UpdateView(Garage.Slot slot, int requiredCarHealth)
		{
			Slot = slot;

			bool hasCar = slot.State == Garage.Slot.EState.Used || slot.State == Garage.Slot.EState.Selected;
			CarPanel.SetActive(hasCar);
			SelectedMarker.SetActive(slot.State == Garage.Slot.EState.Selected);
			PurchasePanel.SetActive(slot.State == Garage.Slot.EState.PurchasePossible);
			Button.interactable = slot.State != Garage.Slot.EState.NotUsed;

			if (hasCar && CarName.TextID != slot.Car.CarId)
			{
				CarName.TextID = slot.Car.CarId;
				CarImage.SetInstant(slot.Car.AssetId + CAR_IMAGE_POSTFIX);
			}

			if (slot.State == Garage.Slot.EState.PurchasePossible)
			{
				HighlightStar.ShowGarageSlotHighlight();
			}
			else
			{
				HighlightStar.Hide();
			}

			LowHealthWarning.SetActive(hasCar && UserAccount.PlayerHealth.UpdatedCurrentHealth < requiredCarHealth);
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
