using System;
using Happy.Localization;
using Happy.UI;
using UnityEngine;
using Zenject;

namespace Crashers
{
	/// <summary>
	/// One slot of a garage (UI_Garage, UI_ZoneMap_CarSelect): an owned car, the selected car, a free place to buy a
	/// car or an empty slot. A click on a slot that is not empty hands the slot to the screen's view.
	/// </summary>
	public class UI_GarageSlot : MonoBehaviour
	{
		private const string BUY_CAR_TEXT_ID = "UI_GarageSlot_BuyCar";

		[Inject]
		private UserAccount UserAccount;

		public HappyButton Button;
		public LocalizedText TxtLabel;
		public GameObject SelectedMarker;
		public GameObject LowHealthWarning;

		public event Action<Garage.Slot> OnGarageSlotClicked = slot => { };

		private Garage.Slot Slot;

		private void Awake()
		{
			Button.onClick.AddListener(HandleClick);
			TxtLabel.DefaultText = string.Empty;
		}

		private void OnDestroy()
		{
			Button.onClick.RemoveListener(HandleClick);
		}

		public void UpdateView(Garage.Slot slot)
		{
			UpdateView(slot, 0);
		}

		/// <summary>
		/// Shows the slot; a car's slot warns when the player's health is below the health the race needs.
		/// </summary>
		public void UpdateView(Garage.Slot slot, int requiredCarHealth)
		{
			Slot = slot;
			bool hasCar = slot.State == Garage.Slot.EState.Used || slot.State == Garage.Slot.EState.Selected;

			TxtLabel.SetTextId(hasCar ? slot.Car.CarId : slot.State == Garage.Slot.EState.PurchasePossible ? BUY_CAR_TEXT_ID : string.Empty);
			Button.interactable = slot.State != Garage.Slot.EState.NotUsed;
			SelectedMarker.SetActive(slot.State == Garage.Slot.EState.Selected);
			if (LowHealthWarning != null)
			{
				LowHealthWarning.SetActive(hasCar && UserAccount.PlayerHealth.UpdatedCurrentHealth < requiredCarHealth);
			}
		}

		private void HandleClick()
		{
			if (Slot != null)
			{
				OnGarageSlotClicked(Slot);
			}
		}
	}
}
