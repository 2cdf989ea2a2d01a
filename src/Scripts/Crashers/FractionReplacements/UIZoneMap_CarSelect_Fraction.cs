/*
 * Draws the car-select popup's garage slots and weight class label from UI_ZoneMap_CarSelect and
 * turns slot clicks into select, health-popup or dealer actions. Injection sets InjectionDone,
 * which gates every redraw. From then on the view is redrawn every frame and also on
 * OnGarageChanged. OnEnable and OnDisable attach and detach the garage and slot handlers in pairs.
 */
using Happy.Audio;
using Happy.Localization;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Crashers.FractionReplacements
{
    public class UIZoneMap_CarSelect_Fraction : MonoBehaviour
    {
        [Inject]
        IAudioController AudioController;
        [Inject]
        private UserAccount UserAccount;

        /// <summary>
        /// Stays false until PostInject has run, so UpdateView never reads injected state before it
        /// exists.
        /// </summary>
        private bool InjectionDone = false;

        public UI_ZoneMap_CarSelect UI_ZoneMap_CarSelect;
        public UI_GarageSlot[] GarageSlotViews;
        public LocalizedText WeightclassLabel;

        [PostInject]
        void SetInjectionDone()
        {
            InjectionDone = true;
            AudioController.Play(AudioItems.UI_Window_Slide_In);
        }

        /// <summary>
        /// Redraws every frame once injection is done, so the slots follow the garage even without
        /// a change event.
        /// </summary>
        void Update()
        {
            if (InjectionDone)
                UpdateView();
        }

        void OnEnable()
        {
            UI_ZoneMap_CarSelect.OnGarageChanged  += UpdateView;
            
            foreach (UI_GarageSlot garageSlotView in GarageSlotViews)
            {
                garageSlotView.OnGarageSlotClicked += ForwardClickEvent;
			} 
			
			// OnEnable can run before injection finishes; the redraw is skipped then and the first
			// Update after injection does it.
			if (InjectionDone)
				UpdateView ();
		}

        void OnDisable()
        {
            foreach (UI_GarageSlot garageSlotView in GarageSlotViews)
            {
                garageSlotView.OnGarageSlotClicked -= ForwardClickEvent;
            }
            UI_ZoneMap_CarSelect.OnGarageChanged -= UpdateView;
        }

        void UpdateView()
        {
            WeightclassLabel.SetTextId(UI_ZoneMap_CarSelect.SelectedWeightClass.ToString(), returnStringCheck: true);

            Garage garage = UI_ZoneMap_CarSelect.Garage;
            // Only as many views as both arrays allow are filled. With 5 views and 3 slots, views
            // 0 to 2 are shown; if slots outnumber views, the extra slots are not shown.
            for( int i = 0; i < GarageSlotViews.Length && i < garage.GarageSlots.Count; i++ )
            {
                GarageSlotViews[i].gameObject.SetActive( true );
                GarageSlotViews[i].UpdateView( garage.GarageSlots[i], UI_ZoneMap_CarSelect.RequiredCarHealth);
            }
            // Hides the leftover views, so in the 5-view, 3-slot case views 3 and 4 are
            // deactivated. When slots outnumber views, this loop does nothing.
            for( int i = garage.GarageSlots.Count; i < GarageSlotViews.Length; i++ )
            {
                GarageSlotViews[i].gameObject.SetActive( false );
            }
        }

        void ForwardClickEvent(Garage.Slot slot)
        {
            // Slot states without a case here ignore the click.
            switch (slot.State)
            {
                case Garage.Slot.EState.Selected:
                    // show the health popup when the selected car lacks the health required
                    if (UserAccount.PlayerHealth.UpdatedCurrentHealth < UI_ZoneMap_CarSelect.RequiredCarHealth)
                        UI_ZoneMap_CarSelect.ShowCarHealthPopup();
                    break;
                case Garage.Slot.EState.Used:
                    // The car is selected in both branches; when health is below the requirement,
                    // the health popup is shown along with the selection.
                    if (UserAccount.PlayerHealth.UpdatedCurrentHealth >= UI_ZoneMap_CarSelect.RequiredCarHealth)
                    {
                        UI_ZoneMap_CarSelect.SelectCar(slot.Car.CarId);
                    }
                    else
                    {
                        UI_ZoneMap_CarSelect.SelectCarAndShowHealthPopup(slot.Car.CarId);
                    }
                    break;
                // A slot that can be bought sends the player to the car dealer instead of
                // selecting anything.
                case Garage.Slot.EState.PurchasePossible:
                    UI_ZoneMap_CarSelect.GoToCarDealer();
                    break;
            }
        }
    }
}
