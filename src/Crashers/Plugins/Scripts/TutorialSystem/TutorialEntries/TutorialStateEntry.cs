using System;
using System.Collections;
using Crashers.GameStates;
using Foundation;
using Happy.Feedback_;
using Happy.Messages;
using Happy.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Crashers
{
    /// <summary>
    /// Base of the state entries: the host component of a tutorial (beside its Fraction tree, on the tutorial's object,
    /// named like the tutorial). TutorialEntry loads the tutorial when its state is ready and calls Initialise with the
    /// state's loader id; the entry then tells the tree that the state's screen is ready. Gives the trees the story
    /// overlay and the functions that lock, unlock and highlight the screens' elements.
    /// </summary>
    public class TutorialStateEntry : TutorialEntry
    {
        private const string LOG_TAG = "TutorialStateEntry";
        private const string STORY_OVERLAY_ASSET_ID = "UI_StoryOverlay";

        // Zenject Variables
        [Zenject.Inject]
        protected IUISystem UISystem;
        [Zenject.Inject]
        protected IBalanceDataProvider m_frontendDataProvider;

        [Fraction.FractionEvent(Category = "Crashers/Load_API")]
        public event Action OnStoryLoaded = () => { };

        public StoryOverlay StoryOverlay { get; private set; }

        /// <summary>
        /// The loader id of the state the tutorial was started in (its screens are found by it).
        /// </summary>
        protected string ParentStateLoaderID { get; private set; }

        protected IHappyMessengerHub MessageHub
        {
            get { return m_messengerHub; }
        }

        protected UserAccount TutorialState
        {
            get { return m_userAccountData; }
        }

        private string TutorialLoaderId
        {
            get { return TUTORIAL_LOADER_ID + name; }
        }

        [Fraction.FractionFunction]
        public virtual void Initialise(string loaderId)
        {
            ParentStateLoaderID = loaderId;
        }

        /// <summary>
        /// Unloads the tutorial (this entry, its tree and its story overlay).
        /// </summary>
        public virtual void UnloadTutorialEntry()
        {
            UnsubscribeStateMessages();
            // A tree leaves the top bar as it took it (for the next screen's tutorial); with no tutorial running, it comes back.
            bool giveBack = !IsAnyTutorialRunning();
            if (StoryOverlay != null)
            {
                if (giveBack)
                    StoryOverlay.HideStoryOverlay();
                m_assetProvider.Release(StoryOverlay.gameObject, GetType());
                StoryOverlay = null;
            }
            if (giveBack && TookTopBar)
                EnableTopBar();
            m_assetProvider.Release(gameObject, typeof(TutorialEntry));
            m_assetProvider.UnloadByLoaderId(TutorialLoaderId);
        }

        [Fraction.FractionFunction]
        public override void TreeFinished()
        {
            base.TreeFinished();
            UnloadTutorialEntry();
        }

        [Fraction.FractionFunction]
        public IEnumerator Co_LoadStoryOverlay()
        {
            yield return m_assetProvider.LoadAssetAsync(STORY_OVERLAY_ASSET_ID, TutorialLoaderId).WaitInCoroutine();
            yield return m_assetProvider.AssetLoader.WaitForRegister(STORY_OVERLAY_ASSET_ID);

            StoryOverlay = m_assetProvider.Instantiate(STORY_OVERLAY_ASSET_ID, GetType()).GetComponent<StoryOverlay>();
            OnStoryLoaded();
        }

        [Fraction.FractionFunction]
        public void LogFunnelEvent(string funnelName, string stepName)
        {
            m_messengerHub.Publish(new LogFunnelMsg(this, funnelName, 0, stepName));
        }

        /// <summary>
        /// Sets an unlock and sends it to the server.
        /// </summary>
        [Fraction.FractionFunction]
        public void SetPersistentUnlock(UnlockId unlockId, UnlockState state)
        {
            m_userAccountData.SetPersistentUnlock(unlockId, state);
        }

        /// <summary>
        /// Applies the unlocks the balance data gives for winning the race.
        /// </summary>
        [Fraction.FractionFunction]
        public void HandleCrashUnlocks(string raceId)
        {
            TutorialRaceCounterData[] counterDatas;
            if (m_balanceDataProvider.TutorialRaceCounter == null || !m_balanceDataProvider.TutorialRaceCounter.TryGetValue(raceId, out counterDatas))
                return;

            foreach (TutorialRaceCounterData counterData in counterDatas)
            {
                if (counterData.IsToUnlock != m_unlockSystem.IsUnlocked(counterData.UnlockValue))
                {
                    SetPersistentUnlock(counterData.UnlockValue, counterData.IsToUnlock ? UnlockState.UnlockedNew : UnlockState.Locked);
                }
            }
        }

        /// <summary>
        /// Selects the race and goes to it, without the zone map.
        /// </summary>
        [Fraction.FractionFunction]
        public void StartRaceDirectly(string zoneId, string locationId, string raceId)
        {
            TaskManager.StartRoutine(Co_StartRaceDirectly(zoneId, locationId, raceId), "TutorialStateEntry.Co_StartRaceDirectly");
        }

        private IEnumerator Co_StartRaceDirectly(string zoneId, string locationId, string raceId)
        {
            bool? selected = null;
            var successToken = m_messengerHub.Subscribe<SelectRaceMsg.Success>(msg => selected = true);
            var failureToken = m_messengerHub.Subscribe<SelectRaceMsg.Failure>(msg => selected = false);

            var selectRaceMsg = new SelectRaceMsg(this, locationId, zoneId, raceId);
            selectRaceMsg.CarId = m_userAccountData.CurrentCar.CarId;
            selectRaceMsg.WeightClass = m_userAccountData.CurrentCar.WeightClass;
            m_messengerHub.Publish(selectRaceMsg);

            while (selected == null)
                yield return null;

            m_messengerHub.Unsubscribe<SelectRaceMsg.Success>(successToken);
            m_messengerHub.Unsubscribe<SelectRaceMsg.Failure>(failureToken);

            if (selected == true)
            {
                m_messengerHub.Publish(new GotoGSMState<GameStateId>(this, GameStateId.Race, false));
            }
            else
            {
                Feedback.Error(LOG_TAG, "Could not select the race '{0}'", raceId);
            }
        }

        [Fraction.FractionFunction]
        public void EnableSlowMotion(float timeScale)
        {
            Time.timeScale = timeScale;
        }

        [Fraction.FractionFunction]
        public void DisableSlowMotion()
        {
            Time.timeScale = 1f;
        }

        #region UI helpers

        [Fraction.FractionFunction]
        public Graphic GetScreenElementById(string elementId, UIScreenBase screen)
        {
            return screen.GetScreenElementById(elementId);
        }

        [Fraction.FractionFunction]
        public HappyButton GetButtonById(string elementId, UIScreenBase screen)
        {
            return GetScreenElementById(elementId, screen).GetComponent<HappyButton>();
        }

        [Fraction.FractionFunction]
        public HappyScrollbar GetScrollbarById(string elementId, UIScreenBase screen)
        {
            return GetScreenElementById(elementId, screen).GetComponent<HappyScrollbar>();
        }

        /// <summary>
        /// Shows (1) or hides (0) a screen element, e.g. a highlight arrow.
        /// </summary>
        [Fraction.FractionFunction]
        public void SetScreenElementAlpha(string elementId, UIScreenBase screen, float alpha)
        {
            // (a tree may tidy up after its screen is gone, the state left for the next)
            if (screen == null)
                return;
            Graphic element = GetScreenElementById(elementId, screen);
            Color color = element.color;
            color.a = alpha;
            element.color = color;
        }

        /// <summary>
        /// Makes the whole screen not interactable; ResetCanvasElement gives it back.
        /// </summary>
        [Fraction.FractionFunction]
        public CanvasGroupData LockScreen(UIScreenBase screen)
        {
            CanvasGroupData data = GetCanvasGroupData(screen.gameObject);
            data.Group.interactable = false;
            return data;
        }

        /// <summary>
        /// Makes one element of a locked screen interactable.
        /// </summary>
        [Fraction.FractionFunction]
        public CanvasGroupData UnlockScreenElement(string elementId, UIScreenBase screen)
        {
            CanvasGroupData data = GetCanvasGroupData(GetScreenElementById(elementId, screen).gameObject);
            data.Group.interactable = true;
            data.Group.ignoreParentGroups = true;
            return data;
        }

        [Fraction.FractionFunction]
        public CanvasGroupData LockScreenElement(Graphic element)
        {
            CanvasGroupData data = GetCanvasGroupData(element.gameObject);
            data.Group.interactable = false;
            return data;
        }

        [Fraction.FractionFunction]
        public void ResetCanvasElement(CanvasGroupData data)
        {
            if (data == null || data.Group == null)
                return;

            if (data.Created)
            {
                Destroy(data.Group);
            }
            else
            {
                data.Group.interactable = data.Interactable;
                data.Group.ignoreParentGroups = data.IgnoreParentGroups;
            }
        }

        [Fraction.FractionFunction]
        public void HighlightScreenElement(string elementId, UIScreenBase screen)
        {
            GetButtonById(elementId, screen).Highlight(false);
        }

        [Fraction.FractionFunction]
        public void UnHighlightScreenElement(string elementId, UIScreenBase screen)
        {
            if (screen == null)
                return;
            GetButtonById(elementId, screen).Unhighlight();
        }

        [Fraction.FractionFunction]
        public void EnableButton(string elementId, UIScreenBase screen)
        {
            GetButtonById(elementId, screen).EnableButton();
        }

        [Fraction.FractionFunction]
        public void DisableButton(string elementId, UIScreenBase screen)
        {
            GetButtonById(elementId, screen).DisableButton();
        }

        [Fraction.FractionFunction]
        public void LockButton(HappyButton button)
        {
            button.interactable = false;
        }

        [Fraction.FractionFunction]
        public void UnlockButton(HappyButton button)
        {
            button.interactable = true;
        }

        [Fraction.FractionFunction]
        public void EnableCanvasObject(Graphic element)
        {
            element.gameObject.SetActive(true);
        }

        [Fraction.FractionFunction]
        public void DisableCanvasObject(Graphic element)
        {
            element.gameObject.SetActive(false);
        }

        [Fraction.FractionFunction]
        public void EnableGameObject(GameObject target)
        {
            target.SetActive(true);
        }

        [Fraction.FractionFunction]
        public void DisableGameObject(GameObject target)
        {
            target.SetActive(false);
        }

        private CanvasGroupData GetCanvasGroupData(GameObject target)
        {
            var data = new CanvasGroupData();
            data.Group = target.GetComponent<CanvasGroup>();
            data.Created = data.Group == null;
            if (data.Created)
            {
                data.Group = target.AddComponent<CanvasGroup>();
            }
            data.Interactable = data.Group.interactable;
            data.IgnoreParentGroups = data.Group.ignoreParentGroups;
            return data;
        }

        #endregion
    }
}
