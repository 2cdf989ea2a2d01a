/*
 * Runs a one-dialogue zone-map tutorial step about a value on the top bar and ends on the first
 * continue click. The same three events drive it. The tutorial-ready handler stores the map UI and
 * the top bar, and the select-ready routine claims the tutorial and loads the story overlay. The
 * story-loaded handler then locks both screens, highlights the top-bar arrow and shows a mentor
 * line. Continue undoes those changes, selects the main location, records the persistent unlock
 * and calls TreeFinished. It never calls DisableTopBar, and its arrow is set on TopbarUI instead
 * of the map.
 */
namespace Raltebex.Generated
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using Crashers;
    using Foundation;
    using Happy.UI;
    using UnityEngine;

    /// <summary>
    /// Holds the step's shared state. ZonemapEntry has to be assigned before RegisterEvents.
    /// </summary>
    public class ZoneConditionInfo : CILRuntimeBase
    {
        [System.Runtime.CompilerServices.SpecialName]
        public Stack<int> CallStack = new System.Collections.Generic.Stack<int>();

        public ZoneMapOverviewStateEntry ZonemapEntry;

        private UI_ZoneMap ZoneMapUI;

        private StoryOverlay StoryUI;

        public CanvasGroupData CanvasGroup;

        private UI_ZoneMap_ZoneSelect ZoneSelectUI;

        public CanvasGroupData ZoneSelectCanvas;

        /// <summary>
        /// Carries the highlight arrow. The tutorial-ready handler and the routine both write it,
        /// so the later write wins.
        /// </summary>
        public UI_Topbar TopbarUI;

        /// <summary>
        /// Stores the map UI and the active top bar, detaching first so a repeated event does not
        /// overwrite them.
        /// </summary>
        public void Crashers_ZoneMapOverviewStateEntry_OnZoneMapTutorialIsReady(UI_ZoneMap obj)
        {
            this.ZonemapEntry.OnZoneMapTutorialIsReady -= new System.Action<UI_ZoneMap>(this.Crashers_ZoneMapOverviewStateEntry_OnZoneMapTutorialIsReady);
            this.ZoneMapUI = obj;
            this.TopbarUI = this.ZonemapEntry.ActiveTopbarUI;
        }

        /// <summary>
        /// Undoes the load step in order. It sets the arrow to alpha 0, the reverse of the 1 set on
        /// load, selects "MainLocation", records the unlock, hides the overlay and restores both
        /// screens' lock states. TreeFinished comes last, after every lock state taken on load has
        /// been reset.
        /// </summary>
        public void Crashers_StoryOverlay_OnContinuClicked()
        {
            this.StoryUI.OnContinuClicked -= new System.Action(this.Crashers_StoryOverlay_OnContinuClicked);
            this.ZonemapEntry.SetScreenElementAlpha("HighlightArrow_HEALTH_VALUE", this.TopbarUI, 0f);
            this.ZoneMapUI.SelectRace("MainLocation");
            this.ZonemapEntry.SetPersistentUnlock(UnlockId.ZoneConditionInfoDone, UnlockState.UnlockedNew);
            this.StoryUI.HideStoryOverlay();
            this.ZonemapEntry.ResetCanvasElement(this.CanvasGroup);
            this.ZonemapEntry.ResetCanvasElement(this.ZoneSelectCanvas);
            this.ZonemapEntry.TreeFinished();
        }

        /// <summary>
        /// Hands the work to a routine run by TaskManager, so the step can wait for the overlay to
        /// load.
        /// </summary>
        public void Crashers_ZoneMapOverviewStateEntry_OnZoneMapSelectStateIsReady(UI_ZoneMap_ZoneSelect obj)
        {
            ZoneConditionInfo a = this;
            TaskManager.StartRoutine(a.Crashers_ZoneMapOverviewStateEntry_OnZoneMapSelectStateIsReady_Co(obj), "ZoneConditionInfo.Crashers_ZoneMapOverviewStateEntry_OnZoneMapSelectStateIsReady");
        }

        /// <summary>
        /// Expects ZoneMapUI, ZoneSelectUI and TopbarUI to be stored already. It takes both lock
        /// states for the continue handler to reset later.
        /// </summary>
        public void Crashers_TutorialStateEntry_OnStoryLoaded()
        {
            StoryOverlay a = this.ZonemapEntry.StoryOverlay;
            this.StoryUI = a;
            CanvasGroupData b = this.ZonemapEntry.LockScreen(this.ZoneMapUI);
            this.CanvasGroup = b;
            CanvasGroupData c = this.ZonemapEntry.LockScreen(this.ZoneSelectUI);
            this.ZoneSelectCanvas = c;
            this.ZonemapEntry.SetScreenElementAlpha("HighlightArrow_HEALTH_VALUE", this.TopbarUI, 1f);
            this.StoryUI.ShowCharacterLeft("Char_Cleaver", "Cleaver_Driver", "CarHealth_10_Mentor");
            // Logs a funnel event with two fixed keys when the tip appears.
            this.ZonemapEntry.LogFunnelEvent("nuf", "vh_repair_tip.png");
            this.StoryUI.OnContinuClicked += new System.Action(this.Crashers_StoryOverlay_OnContinuClicked);
        }

        /// <summary>
        /// Must run before the entry raises these events.
        /// </summary>
        public void RegisterEvents()
        {
            this.ZonemapEntry.OnZoneMapTutorialIsReady += new System.Action<UI_ZoneMap>(this.Crashers_ZoneMapOverviewStateEntry_OnZoneMapTutorialIsReady);
            this.ZonemapEntry.OnZoneMapSelectStateIsReady += new System.Action<UI_ZoneMap_ZoneSelect>(this.Crashers_ZoneMapOverviewStateEntry_OnZoneMapSelectStateIsReady);
            this.ZonemapEntry.OnStoryLoaded += new System.Action(this.Crashers_TutorialStateEntry_OnStoryLoaded);
        }

        /// <summary>
        /// Removes all three subscriptions; removing one already detached has no effect.
        /// </summary>
        public void UnregisterEvents()
        {
            this.ZonemapEntry.OnZoneMapTutorialIsReady -= new System.Action<UI_ZoneMap>(this.Crashers_ZoneMapOverviewStateEntry_OnZoneMapTutorialIsReady);
            this.ZonemapEntry.OnZoneMapSelectStateIsReady -= new System.Action<UI_ZoneMap_ZoneSelect>(this.Crashers_ZoneMapOverviewStateEntry_OnZoneMapSelectStateIsReady);
            this.ZonemapEntry.OnStoryLoaded -= new System.Action(this.Crashers_TutorialStateEntry_OnStoryLoaded);
        }

        /// <summary>
        /// Packs this instance and the zone-select UI into the enumerator below.
        /// </summary>
        private IEnumerator Crashers_ZoneMapOverviewStateEntry_OnZoneMapSelectStateIsReady_Co(UI_ZoneMap_ZoneSelect obj)
        {
            SelectStateIsReadyRoutine a = new SelectStateIsReadyRoutine();
            a.owner = this;
            a.obj = obj;
            return a;
        }

        /// <summary>
        /// Two-state enumerator: state 0 works and yields once, and any other state ends it. Reset
        /// does nothing.
        /// </summary>
        private sealed class SelectStateIsReadyRoutine : IEnumerator
        {
            internal int state;

            internal object current;

            internal ZoneConditionInfo owner;

            internal UI_ZoneMap_ZoneSelect obj;

            internal string entryName;

            internal bool tutorialRunning;

            internal UI_Topbar topbar;

            internal YieldInstruction local;

            public SelectStateIsReadyRoutine()
            {
            }

            public void Reset()
            {
            }

            object IEnumerator.Current
            {
                get
                {
                    return this.current;
                }
            }

            public bool MoveNext()
            {
                switch (this.state)
                {
                    default:
                        return false;

                    case 0:
                        // Detaches first so a repeated select-ready event does not start a second
                        // routine.
                        this.owner.ZonemapEntry.OnZoneMapSelectStateIsReady -= new System.Action<UI_ZoneMap_ZoneSelect>(this.owner.Crashers_ZoneMapOverviewStateEntry_OnZoneMapSelectStateIsReady);
                        this.entryName = this.owner.ZonemapEntry.name;
                        // A false result skips straight to TreeFinished with no overlay.
                        this.tutorialRunning = this.owner.ZonemapEntry.SetTutorialRunning(this.entryName);
                        if (this.tutorialRunning)
                        {
                            this.owner.ZoneSelectUI = this.obj;
                            // Reads the active top bar again here, replacing the value the
                            // tutorial-ready handler stored.
                            this.topbar = this.owner.ZonemapEntry.ActiveTopbarUI;
                            this.owner.TopbarUI = this.topbar;
                            // Exposes the loader's YieldInstruction as Current for the runner to
                            // wait on.
                            this.local = TaskManager.StartRoutine(this.owner.ZonemapEntry.Co_LoadStoryOverlay(), "Crashers.TutorialStateEntry.Co_LoadStoryOverlay");
                            this.current = this.local;
                            this.state = 1;
                            return true;
                        }
                        break;

                    case 1:
                        // Ends on resume; the continue handler finishes the step.
                        return false;
                }

                // Reached only when SetTutorialRunning returned false.
                this.owner.ZonemapEntry.TreeFinished();
                return false;
            }
        }
    }
}
