/*
 * Exposes the top bar UI to the menu tutorial. Injection raises the loaded event. Initialise runs
 * the base setup, takes the UI_Topbar component from the parent state's active UI, stores it in
 * TopbarUI and passes it to the ready event. UnloadTutorialEntry only defers to the base class.
 */
using System;
using UnityEngine;

namespace Crashers
{
    public class MenuStateEntry : TutorialStateEntry
    {
        // Zenject Variables
        [Zenject.Inject]
        private Happy.Messages.IHappyMessengerHub MessengerHub;

        [Fraction.FractionEvent(Category = "Crashers/Load_API/Menu")]
        public event Action<UI_Topbar> OnMenuTutorialIsReady = (topbarUI) => { };

        [Fraction.FractionEvent(Category = "Crashers/Load_API/Menu")]
        public event Action OnMenuTutorialIsLoaded = () => { };

        public UI_Topbar TopbarUI { get; private set; }

        [Zenject.PostInject]
        public void PostInject()
        {
            OnMenuTutorialIsLoaded();
        }

        [Fraction.FractionFunction]
        public override void Initialise(string loaderId)
        {
            base.Initialise(loaderId);

            var screen = UISystem.GetActiveUIForState(ParentStateLoaderID);
            TopbarUI = screen.GetComponent<UI_Topbar>();

            OnMenuTutorialIsReady(TopbarUI);
        }

        public override void UnloadTutorialEntry()
        {
            base.UnloadTutorialEntry();
        }
    }
}
