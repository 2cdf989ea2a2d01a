/*
 * Exposes the arena screen and the arena overview state to the tutorial, and publishes a loca tag
 * for the ladder. Injection raises the loaded event and subscribes to arena-overview-entered
 * messages. Those messages relay to the overview-ready event until OnDestroy unsubscribes.
 * Injection also stores a balance value as the NUMBER_OF_LADDER_EVENTS tag. Initialise takes the
 * UI_Arena from the parent state's active UI and raises the ready event with it.
 */
using System;
using System.Linq;
using Crashers;
using UnityEngine;

namespace Crashers
{
    public class ArenaStateEntry : TutorialStateEntry
    {
        // Zenject Variables
        [Zenject.Inject]
        private Happy.Messages.IHappyMessengerHub MessengerHub;
        [Zenject.Inject]
        private Happy.Localization.ILocaTagStorage LocaStorage;
        [Zenject.Inject]
        private Crashers.IBalanceDataProvider BalanceDataProvider;
        [Fraction.FractionEvent(Category = "Crashers/Load_API/ArenaState")]
        public event Action<UI_Arena> OnArenaTutorialIsReady = (arenaScreen) => { };

        [Fraction.FractionEvent(Category = "Crashers/Load_API/ArenaState")]
        public event Action OnArenaOverviewIsReady = () => { };

        [Fraction.FractionEvent(Category = "Crashers/Load_API/ArenaState")]
        public event Action OnArenaTutorialIsLoaded = () => { };

        public UI_Arena ArenaScreen { get; private set; }

        Happy.Messages.HappyMessageSubscriptionToken OverviewStateToken;

        [Zenject.PostInject]
        public void PostInject()
        {
            OnArenaTutorialIsLoaded();
            OverviewStateToken = m_messengerHub.Subscribe<ArenaOverviewStateEnteredMessage>(TriggerOverviewEntered);
            // The tag uses the value enumerated last among the ladder place thresholds. With
            // values 3, 5 and 10, the tag becomes "10". An empty collection makes the index -1 and
            // throws.
            int[] numbersOfEvents = BalanceDataProvider.MultiplayerBalanceData.LadderPlaceThresholds.Values.ToArray();
            LocaStorage.SetLocaTag("NUMBER_OF_LADDER_EVENTS", numbersOfEvents[numbersOfEvents.Length - 1].ToString());
        }

        void OnDestroy()
        {
            m_messengerHub.Unsubscribe<ArenaOverviewStateEnteredMessage>(OverviewStateToken);
        }

        void TriggerOverviewEntered(ArenaOverviewStateEnteredMessage obj)
        {
            OnArenaOverviewIsReady();
        }

        [Fraction.FractionFunction]
        public override void Initialise(string loaderId)
        {
            base.Initialise(loaderId);

            var screen = UISystem.GetActiveUIForState(ParentStateLoaderID);
            ArenaScreen = screen.GetComponent<UI_Arena>();

            OnArenaTutorialIsReady(ArenaScreen);
        }

        [Fraction.FractionFunction]
        public int GetUserArenaTicketAmount()
        {
            return m_userAccountData.MultiplayerTickets.Amount;
        }
    }
}
