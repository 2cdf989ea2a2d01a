using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Foundation;
using Happy.Feedback_;
using UnityEngine;

namespace Crashers
{
    /// <summary>
    /// The loading of the tutorials: the balance data's TutorialEntryPoint lists, per state-ready event, the tutorials
    /// that may start there, each with the unlock states and checks it needs. A tutorial is an asset (its tree and its
    /// state entry) loaded under its own loader id, so that it lives on through the states its tree leads to.
    /// </summary>
    public partial class TutorialEntry
    {
        public const string TUTORIAL_LOADER_ID = "Tutorial://";

        private const string MAIN_LOCATION_ID = "MainLocation";

        // Zenject Variables
        [Zenject.Inject]
        protected IBalanceDataProvider m_balanceDataProvider;
        [Zenject.Inject]
        protected IAssetProvider m_assetProvider;
        [Zenject.Inject]
        protected UserAccount m_userAccountData;

        /// <summary>
        /// Loads the tutorials of the event's entry points whose unlocks and checks are met (the trees themselves see
        /// that only one runs at a time; some, like the race counter, run beside them).
        /// </summary>
        [Fraction.FractionFunction]
        public void HandleTutorialLoading(string eventName, string loaderId)
        {
            TutorialEntryPointData[] entryPoints;
            if (m_balanceDataProvider.TutorialEntryPoint == null || !m_balanceDataProvider.TutorialEntryPoint.TryGetValue(eventName, out entryPoints))
                return;

            foreach (var entryPoint in entryPoints)
            {
                if (AreUnlocksMet(entryPoint) && AreAdditionalChecksMet(entryPoint))
                {
                    LoadTutorial(entryPoint.TutorialName, loaderId);
                }
            }
        }

        /// <summary>
        /// Loads the tutorial and hands it the state (loader id) it starts in.
        /// </summary>
        [Fraction.FractionFunction]
        public void LoadTutorial(string tutorialName, string loaderId)
        {
            if (IsTheTutorialRunning(tutorialName))
                return;

            Feedback.Log(LOG_TAG, "Loading tutorial '{0}' for '{1}'", tutorialName, loaderId);
            TaskManager.StartRoutine(Co_LoadTutorial(tutorialName, loaderId), "TutorialEntry.Co_LoadTutorial");
        }

        private IEnumerator Co_LoadTutorial(string tutorialName, string loaderId)
        {
            yield return m_assetProvider.LoadAssetAsync(tutorialName, TUTORIAL_LOADER_ID + tutorialName).WaitInCoroutine();
            yield return m_assetProvider.AssetLoader.WaitForRegister(tutorialName);

            GameObject tutorial = m_assetProvider.Instantiate(tutorialName, typeof(TutorialEntry));
            TutorialStateEntry stateEntry = tutorial.GetComponent<TutorialStateEntry>();
            if (stateEntry == null)
            {
                Feedback.Error(LOG_TAG, "Tutorial '{0}' has no state entry", tutorialName);
                yield break;
            }

            stateEntry.Initialise(loaderId);
        }

        /// <summary>
        /// The race entered is one of the zones' main races (not a grind or an arena race).
        /// </summary>
        [Fraction.FractionFunction]
        public bool IsAMainRace()
        {
            return m_userAccountData.CurrentLocationId == MAIN_LOCATION_ID;
        }

        private bool AreUnlocksMet(TutorialEntryPointData entryPoint)
        {
            if (entryPoint.Unlocks == null)
                return true;

            foreach (var unlock in entryPoint.Unlocks)
            {
                if (m_unlockSystem.IsUnlocked(unlock.Key) != unlock.Value)
                    return false;
            }
            return true;
        }

        // Each set of checks names parameterless bool functions of the entry (e.g. "IsAMainRace") and the result
        // each must give; one set met is enough.
        private bool AreAdditionalChecksMet(TutorialEntryPointData entryPoint)
        {
            if (entryPoint.AdditionalChecks == null || entryPoint.AdditionalChecks.Length == 0)
                return true;

            foreach (var checks in entryPoint.AdditionalChecks)
            {
                bool met = true;
                foreach (var check in checks)
                {
                    MethodInfo function = typeof(TutorialEntry).GetMethod(check.Key, BindingFlags.Public | BindingFlags.Instance, null, System.Type.EmptyTypes, null);
                    if (function == null || function.ReturnType != typeof(bool))
                    {
                        Feedback.Warning(LOG_TAG, "Unknown tutorial check '{0}' for '{1}'", check.Key, entryPoint.TutorialName);
                        met = false;
                        break;
                    }
                    if ((bool)function.Invoke(this, null) != check.Value)
                    {
                        met = false;
                        break;
                    }
                }
                if (met)
                    return true;
            }
            return false;
        }
    }
}
