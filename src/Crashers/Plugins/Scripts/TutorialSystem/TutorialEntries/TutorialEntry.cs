using System;
using System.Collections.Generic;
using Happy.Feedback_;
using Happy.Messages;
using UnityEngine;

namespace Crashers
{
    /// <summary>
    /// The tutorials' (Fraction trees') view of the game: raises an event when a game state is ready for a tutorial,
    /// and keeps which tutorial runs (one at a time). The boot scene holds one beside the FractionEntryPoint tree,
    /// which loads the tutorials (TutorialEntryLoading.cs); every tutorial's state entry is one too.
    /// </summary>
    public partial class TutorialEntry : MonoBehaviour
    {
        private const string LOG_TAG = "TutorialEntry";

        public delegate void InteractableHitDelegate(InteractableHitTiming timing, InteractableType interactableType);

        // Zenject Variables
        [Zenject.Inject]
        protected IHappyMessengerHub m_messengerHub;
        [Zenject.Inject]
        protected IUnlockSystem<UnlockId> m_unlockSystem;
        [Zenject.Inject]
        protected IDevSettings m_devSettings;

        [Fraction.FractionEvent(Category = "Crashers/Load_API")]
        public event Action<string> OnRaceStateIsReady = (loaderId) => { };
        [Fraction.FractionEvent(Category = "Crashers/Load_API")]
        public event Action<string> OnResultStateIsReady = (loaderId) => { };
        [Fraction.FractionEvent(Category = "Crashers/Load_API")]
        public event Action<string> OnHideoutStateIsReady = (loaderId) => { };
        [Fraction.FractionEvent(Category = "Crashers/Load_API")]
        public event Action<string> OnZoneMapOverviewStateIsReady = (loaderId) => { };
        [Fraction.FractionEvent(Category = "Crashers/Load_API")]
        public event Action<string> OnDarkWebStateIsReady = (loaderId) => { };
        [Fraction.FractionEvent(Category = "Crashers/Load_API")]
        public event Action<string> OnShopStateIsReady = (loaderId) => { };
        [Fraction.FractionEvent(Category = "Crashers/Load_API")]
        public event Action<string> OnUpgradeStateIsReady = (loaderId) => { };
        [Fraction.FractionEvent(Category = "Crashers/Load_API")]
        public event Action<string> OnCarDealerStateIsReady = (loaderId) => { };
        [Fraction.FractionEvent(Category = "Crashers/Load_API")]
        public event Action<string> OnDailyBonusIsReady = (loaderId) => { };
        [Fraction.FractionEvent(Category = "Crashers/Load_API")]
        public event Action<string> OnGarageStateIsReady = (loaderId) => { };
        [Fraction.FractionEvent(Category = "Crashers/Load_API")]
        public event Action<string> OnArenaStateIsReady = (loaderId) => { };

        [Fraction.FractionEvent(Category = "Crashers/Game_API")]
        public event Action OnChangeLane = () => { };
        [Fraction.FractionEvent(Category = "Crashers/UI_API")]
        public event Action<string> OnPopupClosed = (popupId) => { };

        // The tutorial that runs, and the entry that runs it.
        private static string RunningTutorial;
        private static TutorialEntry RunningEntry;

        private readonly List<HappyMessageSubscriptionToken> StateTokens = new List<HappyMessageSubscriptionToken>();

        // The messages of the other parts of TutorialEntry (the race's interactables, the popups).
        partial void SubscribeRaceMessages();
        partial void SubscribePopupMessages();

        [Zenject.PostInject]
        public void SubscribeStateMessages()
        {
            StateTokens.Add(m_messengerHub.Subscribe<RaceStateEnteredMessage>(msg => OnRaceStateIsReady(msg.LoaderId)));
            StateTokens.Add(m_messengerHub.Subscribe<ResultStateEnteredMessage>(msg => OnResultStateIsReady(msg.LoaderId)));
            StateTokens.Add(m_messengerHub.Subscribe<HideoutStateEnteredMessage>(msg => OnHideoutStateIsReady(msg.LoaderId)));
            StateTokens.Add(m_messengerHub.Subscribe<ZoneMapOverviewEnteredMessage>(msg => OnZoneMapOverviewStateIsReady(msg.LoaderId)));
            StateTokens.Add(m_messengerHub.Subscribe<DarkWebStateEnteredMessage>(msg => OnDarkWebStateIsReady(msg.LoaderId)));
            StateTokens.Add(m_messengerHub.Subscribe<ShopStateEnteredMessage>(msg => OnShopStateIsReady(msg.LoaderId)));
            StateTokens.Add(m_messengerHub.Subscribe<UpgradeStateEnteredMessage>(msg => OnUpgradeStateIsReady(msg.LoaderId)));
            StateTokens.Add(m_messengerHub.Subscribe<CarDealerStateEnteredMessage>(msg => OnCarDealerStateIsReady(msg.LoaderId)));
            StateTokens.Add(m_messengerHub.Subscribe<DailyBonusStateEnteredMessage>(msg => OnDailyBonusIsReady(msg.LoaderId)));
            StateTokens.Add(m_messengerHub.Subscribe<GarageStateEnteredMessage>(msg => OnGarageStateIsReady(msg.LoaderId)));
            StateTokens.Add(m_messengerHub.Subscribe<ArenaStateEnteredMessage>(msg => OnArenaStateIsReady(msg.LoaderId)));
            StateTokens.Add(m_messengerHub.Subscribe<CarControlPressedMessage>(msg => OnChangeLane()));
            StateTokens.Add(m_messengerHub.Subscribe<PopupClosedMessage>(msg => OnPopupClosed(msg.PopupInfo.Id)));
            SubscribeRaceMessages();
            SubscribePopupMessages();
        }

        protected void UnsubscribeStateMessages()
        {
            if (m_messengerHub == null)
                return;

            foreach (var token in StateTokens)
            {
                m_messengerHub.Unsubscribe(token);
            }
            StateTokens.Clear();
        }

        void OnDestroy()
        {
            UnsubscribeStateMessages();
        }

        public static bool IsAnyTutorialRunning()
        {
            return RunningEntry != null;
        }

        public static bool IsTheTutorialRunning(string tutorialName)
        {
            return RunningEntry != null && RunningTutorial == tutorialName;
        }

        /// <summary>
        /// Ends the running tutorial at once (the game leaves its flow, e.g. on a server error).
        /// </summary>
        public static void ForceTutorialToEnd()
        {
            if (RunningEntry == null)
                return;

            Feedback.Log(LOG_TAG, "Forcing the tutorial '{0}' to end", RunningTutorial);
            RunningEntry.TreeFinished();
        }

        /// <summary>
        /// Marks the tutorial as the running one; false (it must not start) while another tutorial runs.
        /// </summary>
        [Fraction.FractionFunction]
        public bool SetTutorialRunning(string tutorialName)
        {
            if (RunningEntry != null && RunningTutorial != tutorialName)
            {
                Feedback.Warning(LOG_TAG, "'{0}' cannot start while '{1}' runs", tutorialName, RunningTutorial);
                return false;
            }

            RunningTutorial = tutorialName;
            RunningEntry = this;
            Feedback.Log(LOG_TAG, "Tutorial '{0}' runs", tutorialName);
            return true;
        }

        /// <summary>
        /// The tutorial tree has come to its end.
        /// </summary>
        [Fraction.FractionFunction]
        public virtual void TreeFinished()
        {
            if (RunningEntry == this)
            {
                Feedback.Log(LOG_TAG, "Tutorial '{0}' finished", RunningTutorial);
                RunningTutorial = null;
                RunningEntry = null;
                // The tutorial's end gives back the top bar it took (DisableTopBar, SetTopBarState).
                ClearTopBarOverride();
            }
        }

        /// <summary>
        /// Lets this entry's tutorial start even though another one is marked as running.
        /// </summary>
        [Fraction.FractionFunction]
        public void ForceUnlockTutorial()
        {
            RunningTutorial = null;
            RunningEntry = null;
        }

        [Fraction.FractionFunction]
        public bool IsUnlocked(UnlockId unlockId)
        {
            return m_unlockSystem.IsUnlocked(unlockId);
        }

        /// <summary>
        /// Sets an unlock on this device only (SetPersistentUnlock of the state entries sends it to the server).
        /// </summary>
        [Fraction.FractionFunction]
        public void SetUnlock(UnlockId unlockId, UnlockState state)
        {
            m_unlockSystem.SetUnlockState(unlockId, state);
        }

        [Fraction.FractionFunction]
        public void EnablePedestrians()
        {
            m_devSettings.PedestriansEnabled = true;
        }

        [Fraction.FractionFunction]
        public void DisablePedestrians()
        {
            m_devSettings.PedestriansEnabled = false;
        }
    }
}
