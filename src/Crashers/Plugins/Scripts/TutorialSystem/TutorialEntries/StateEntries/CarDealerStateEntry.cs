/*
 * Exposes the car dealer screen and the previewed car id to the tutorial through events. Injection
 * raises the loaded event and subscribes to the hideout car's active-config changes. Initialise
 * then takes the UI_CarDealer from the parent state's active UI, raises the ready event with it
 * and reports the current car id once. Later config changes forward their CarId through the same
 * preview event until UnloadTutorialEntry removes the subscription.
 */
using System;
using UnityEngine;

namespace Crashers
{
    public class CarDealerStateEntry : TutorialStateEntry
    {
        // Zenject Variables
        [Zenject.Inject]
        private HideoutCar HideoutCar;
        public delegate void CarDealerTutorialDelegate(UI_CarDealer carDealerUI);
        public delegate void CarPreviewIdDelegate(string previewCarId);
        [Fraction.FractionEvent(Category = "Crashers/Load_API/Hideout")]
        public event CarDealerTutorialDelegate OnCarDealerTutorialIsReady = (carDealerUI) => { };
        [Fraction.FractionEvent(Category = "Crashers/Load_API/Hideout")]
        public event Action OnCarDealerTutorialIsLoaded = () => { };

        [Fraction.FractionEvent]
        public event CarPreviewIdDelegate OnPreviewCarChanged = (previewCarId) => { };

        public UI_CarDealer CarDealerScreen { get; private set; }

        [Zenject.PostInject]
        public void PostInject()
        {
            OnCarDealerTutorialIsLoaded();
            HideoutCar.OnActiveConfigChanged += TriggerPreviewCarChanged;
        }

        [Fraction.FractionFunction]
        public override void Initialise(string loaderId)
        {
            base.Initialise(loaderId);

            var screen = UISystem.GetActiveUIForState(ParentStateLoaderID);
            CarDealerScreen = screen.GetComponent<UI_CarDealer>();

            OnCarDealerTutorialIsReady(CarDealerScreen);
            // Reports the car that is already active. Later changes arrive through
            // TriggerPreviewCarChanged.
            OnPreviewCarChanged(HideoutCar.ActiveConfig.CarId);
        }

        public override void UnloadTutorialEntry()
        {
            HideoutCar.OnActiveConfigChanged -= TriggerPreviewCarChanged;
            base.UnloadTutorialEntry();
        }

        void TriggerPreviewCarChanged(CarConfig config)
        {
            OnPreviewCarChanged(config.CarId);
        }
    }
}
