using Foundation;
using Happy.Systems;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Crashers.FractionReplacements
{
	/// <summary>
	/// Shows the garage's slots on a fixed set of slot views and forwards slot clicks to UI_Garage.
	/// </summary>
	public class UIGarage_Fraction : MonoBehaviour
	{
		public UI_Garage UI_Garage;
		public UI_GarageSlot[] GarageSlotViews;
		public UI_PageDragSnap PageDragSnap;
		
		private void OnEnable()
		{
			UI_Garage.OnGarageChanged += UpdateView;
			
			foreach(UI_GarageSlot view in GarageSlotViews)
			{
				view.OnGarageSlotClicked += ForwardClickEvent;
			}

			UpdateView();
			
		}
		
		private void Update()
		{
			// Needed to add this because in the editor the Update in QTETween_Multi (which resets GarageSlotViews RectTransform)
			// runs AFTER the updateview we normally listen to when the garage is changed.
			// Because the OnRightPage position is non-zero, this causes the garagecars to appear off-beat
			// UpdateView can not be run in the same tick, as the GarageSlotViews were already set to dirty at round end
			// We also can not rely on Update to run BEFORE QTETween_Multi.Update and thus using DisableLayout to prevent
			// the update of the GarageSlotViews position. To support Android, we don't want to rely on the editor only code
			// of HorizontalGaredLayout to disable a manual QTETween_Multi (which runs in Normal but not in ExecuteInEditMode)
			UpdateView();
		}
	
		private void OnDisable()
		{
			foreach(UI_GarageSlot view in GarageSlotViews)
			{
				view.OnGarageSlotClicked -= ForwardClickEvent;
			}		
			UI_Garage.OnGarageChanged -= UpdateView;

		}
		
		private void UpdateView()
		{
			Garage garage = UI_Garage.Garage;
			bool arrowIsSet = false;
			
            // Only indices that have both a view and a slot are filled. Slots beyond the number of
            // views are never shown.
            for(int i = 0; i < GarageSlotViews.Length && i < garage.GarageSlots.Count; ++i)
			{
				GarageSlotViews[i].gameObject.SetActive(true);
				GarageSlotViews[i].UpdateView(garage.GarageSlots[i]);
				
				// The highlight arrow goes to the first purchasable slot only. Reparenting with
				// worldPositionStays false keeps its local layout under the new slot.
				if(!arrowIsSet && garage.GarageSlots[i].State == Garage.Slot.EState.PurchasePossible)
				{
					Graphic arrow = UI_Garage.GetScreenElementById("highlight_arrow");
					arrow.rectTransform.SetParent(GarageSlotViews[i].transform, false);
					arrowIsSet = true;
				}
			}
			
			// Views with no matching slot are hidden. When there are more slots than views, this
			// loop runs zero times.
			for(int i = garage.GarageSlots.Count; i < GarageSlotViews.Length; ++i)
			{
				GarageSlotViews[i].gameObject.SetActive(false);
			}
		}
		
		/// <summary>
		/// Only Used and PurchasePossible slots react. Clicks on slots in any other state are
		/// ignored.
		/// </summary>
		private void ForwardClickEvent(Garage.Slot slot)
		{
			switch(slot.State)
			{
				case Garage.Slot.EState.Used:
					UI_Garage.SelectCar(slot.Car.CarId);
					break;
				
				case Garage.Slot.EState.PurchasePossible:
					UI_Garage.GoToCarDealer();
					break;
			}
		}
	}
}
