/*
 * Tutorial state entry for the zone map. Initialise takes the state's map screen at once and
 * raises the ready event. A hub subscription made at injection watches for the zone select state
 * and raises a second event once that state's screen is active. The tree can also block the map
 * and switch the player's health regeneration off and on.
 */
using System;
using System.Collections;
using Happy.Messages;
using UnityEngine;

namespace Crashers
{
    public class ZoneMapOverviewStateEntry : TutorialStateEntry
    {
        // Zenject Variables
        [Zenject.Inject]
        private ZoneMap ZoneMap;

        [Fraction.FractionEvent(Category = "Crashers/Load_API/ZoneMap")]
        public event Action<UI_ZoneMap> OnZoneMapTutorialIsReady = (zoneMapScreen) => { };

        [Fraction.FractionEvent(Category = "Crashers/Load_API/ZoneMap")]
        public event Action<UI_ZoneMap_ZoneSelect> OnZoneMapSelectStateIsReady = (zoneSelectScreen) => { };

        public UI_ZoneMap ZoneMapScreen { get; private set; }

        private HappyMessageSubscriptionToken ZoneSelectEnteredToken;

        [Zenject.PostInject]
        public void PostInject()
        {
            // Subscribed at injection rather than in Initialise, so zone select entries are seen
            // for the entry's whole life, until UnloadTutorialEntry drops the token.
            ZoneSelectEnteredToken = m_messengerHub.Subscribe<ZoneMapZoneSelectEnteredMessage>(TriggerZoneSelectEntered);
        }

        [Fraction.FractionFunction]
        public override void Initialise(string loaderId)
        {
            base.Initialise(loaderId);

            // Unlike the upgrade entry there is no wait here: the state's screen must already be
            // active when Initialise runs.
            var screen = UISystem.GetActiveUIForState(ParentStateLoaderID);
            ZoneMapScreen = screen.GetComponent<UI_ZoneMap>();

            OnZoneMapTutorialIsReady(ZoneMapScreen);
        }

        public override void UnloadTutorialEntry()
        {
            m_messengerHub.Unsubscribe<ZoneMapZoneSelectEnteredMessage>(ZoneSelectEnteredToken);
            base.UnloadTutorialEntry();
        }

        [Fraction.FractionFunction(Category = "Crasher/UI_API/ZoneMap")]
        public void BlockZoneMapForTutorial()
        {
            ZoneMap.IsBlockedByTutorial = true;
        }

        [Fraction.FractionFunction(Category = "Crasher/UI_API/ZoneMap")]
        public void ReleaseZoneMapFromTutorial()
        {
            ZoneMap.IsBlockedByTutorial = false;
        }

        [Fraction.FractionFunction(Category = "Crasher/UI_API/ZoneMap")]
        public void DisableHealthRegeneration()
        {
            m_userAccountData.PlayerHealth.DisableRegen();
        }

        [Fraction.FractionFunction(Category = "Crasher/UI_API/ZoneMap")]
        public void EnableHealthRegeneration()
        {
            m_userAccountData.PlayerHealth.EnableRegen();
        }

        void TriggerZoneSelectEntered(ZoneMapZoneSelectEnteredMessage message)
        {
            StartCoroutine(Co_WaitForZoneSelectScreen(message.LoaderId));
        }

        IEnumerator Co_WaitForZoneSelectScreen(string loaderId)
        {
            // Polls with the loader id from the message, not the parent state's, since zone select
            // is its own state.
            while (!UISystem.HasActiveUIForState(loaderId))
                yield return null;

            var screen = UISystem.GetActiveUIForState(loaderId);
            OnZoneMapSelectStateIsReady(screen.GetComponent<UI_ZoneMap_ZoneSelect>());
        }
    }
}
