/*
 * Exposes the daily bonus screen to the tutorial. Injection raises the loaded event. Initialise
 * runs the base setup, takes the UI_DailyBonus component from the parent state's active UI, stores
 * it in DailyBonusScreen and raises the ready event with it.
 */
using System;
using UnityEngine;

namespace Crashers
{
    public class DailyBonusEntry : TutorialStateEntry
    {
        [Fraction.FractionEvent(Category = "Crashers/Load_API/DailyBonus")]
        public event Action<UI_DailyBonus> OnDailyBonusTutorialIsReady = (dailyonusUI) => { };

        [Fraction.FractionEvent(Category = "Crashers/Load_API/DailyBonus")]
        public event Action OnDailyBonusTutorialIsLoaded = () => { };

        public UI_DailyBonus DailyBonusScreen { get; private set; }

        [Zenject.PostInject]
        public void PostInject()
        {
            OnDailyBonusTutorialIsLoaded();
        }

        [Fraction.FractionFunction]
        public override void Initialise(string loaderId)
        {
            base.Initialise(loaderId);

            var screen = UISystem.GetActiveUIForState(ParentStateLoaderID);
            DailyBonusScreen = screen.GetComponent<UI_DailyBonus>();

            OnDailyBonusTutorialIsReady(DailyBonusScreen);
        }
    }
}
