/*
 * Exposes the garage screen to the tutorial. After injection it raises the loaded event.
 * Initialise runs the base setup, takes the UI_Garage component from the parent state's active UI,
 * keeps it in GarageScreen and passes it to the ready event.
 */
using System;
using UnityEngine;

namespace Crashers
{
    public class GarageStateEntry : TutorialStateEntry
    {
        public delegate void GarageTutorialDelegate(UI_Garage garageUI);

        [Fraction.FractionEvent(Category = "Crashers/Load_API/Hideout")]
        public event GarageTutorialDelegate OnGarageTutorialIsReady = (garageUI) => { };

        [Fraction.FractionEvent(Category = "Crashers/Load_API/Hideout")]
        public event Action OnGarageTutorialIsLoaded = () => { };

        public UI_Garage GarageScreen { get; private set; }

        [Zenject.PostInject]
        public void PostInject()
        {
            OnGarageTutorialIsLoaded();
        }

        [Fraction.FractionFunction]
        public override void Initialise(string loaderId)
        {
            base.Initialise(loaderId);

            var screen = UISystem.GetActiveUIForState(ParentStateLoaderID);
            GarageScreen = screen.GetComponent<UI_Garage>();

            OnGarageTutorialIsReady(GarageScreen);
        }
    }
}
