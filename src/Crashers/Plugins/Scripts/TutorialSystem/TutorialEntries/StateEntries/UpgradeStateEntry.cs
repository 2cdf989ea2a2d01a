/*
 * Tutorial state entry for the hideout upgrade screen. Initialise records the state's loader id. A
 * coroutine then polls each frame until that state has an active screen, takes its
 * UI_Hideout_Upgrade component and raises OnUpgradeTutorialIsReady for the tree.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Crashers
{
    public class UpgradeStateEntry : TutorialStateEntry
    {
        [Fraction.FractionEvent(Category = "Crashers/Load_API/Hideout")]
        public event Action<UI_Hideout_Upgrade> OnUpgradeTutorialIsReady = (upgradeScreen) => { };

        public UI_Hideout_Upgrade UpgradeScreen { get; private set; }

        [Fraction.FractionFunction]
        public override void Initialise(string loaderId)
        {
            base.Initialise(loaderId);
            StartCoroutine(Co_WaitForScreenToBeLoaded());
        }

        IEnumerator Co_WaitForScreenToBeLoaded()
        {
            while (!UISystem.HasActiveUIForState(ParentStateLoaderID))
                yield return null;

            var screen = UISystem.GetActiveUIForState(ParentStateLoaderID);
            UpgradeScreen = screen.GetComponent<UI_Hideout_Upgrade>();
            OnUpgradeTutorialIsReady(UpgradeScreen);
        }

        /// <summary>
        /// Needs UpgradeScreen, which stays null until the ready event has fired.
        /// </summary>
        [Fraction.FractionFunction(Category = "Crasher/UI_API/Hideout")]
        public void HighlightPurchaseButton()
        {
            UpgradeScreen.GetComponent<UIHideout_Upgrade_Fraction>().HighlightPurchaseButton();
        }
    }
}
