/*
 * Runs a zone-map tutorial step that points the player at one purchasable car and ends when that
 * car's button is clicked. RegisterEvents subscribes three handlers on ZonemapEntry. The
 * tutorial-ready handler stores the map UI and the top bar. The select-ready handler starts a
 * routine that claims the tutorial and loads the story overlay. The story-loaded handler then
 * locks both screens and shows a mentor line. Continue unlocks and highlights the car button, and
 * a click on that button calls TreeFinished. Each handler detaches itself when it runs, so a
 * repeated event does not rerun its step.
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
    /// Holds the step's shared state. ZonemapEntry has to be assigned before RegisterEvents,
    /// because every handler and the routine go through it.
    /// </summary>
    public class ZoneBuyCarReminder : CILRuntimeBase
    {
        [System.Runtime.CompilerServices.SpecialName]
        public Stack<int> CallStack = new System.Collections.Generic.Stack<int>();

        public ZoneMapOverviewStateEntry ZonemapEntry;

        /// <summary>
        /// Set by the tutorial-ready handler and read by the story-loaded and continue handlers, so
        /// that event has to arrive before the story overlay is loaded.
        /// </summary>
        private UI_ZoneMap ZoneMapUI;

        private StoryOverlay StoryUI;

        /// <summary>
        /// Lock state of the map screen returned by LockScreen, passed back to ResetCanvasElement
        /// when the player continues.
        /// </summary>
        public CanvasGroupData CanvasGroup;

        private UI_ZoneMap_ZoneSelect ZoneSelectUI;

        public CanvasGroupData ZoneSelectCanvas;

        public UI_Topbar TopbarUI;

        public CanvasGroupData TopbarCanvas;

        /// <summary>
        /// Found by the id "Eagle_R_BTN" in the continue handler; its click ends the step.
        /// </summary>
        public HappyButton Eagle_R_BTN;

        /// <summary>
        /// Stores the map UI and the top bar active at this moment. Detaching first stops a later
        /// ready event from overwriting them.
        /// </summary>
        public void Crashers_ZoneMapOverviewStateEntry_OnZoneMapTutorialIsReady(UI_ZoneMap obj)
        {
            this.ZonemapEntry.OnZoneMapTutorialIsReady -= new System.Action<UI_ZoneMap>(this.Crashers_ZoneMapOverviewStateEntry_OnZoneMapTutorialIsReady);
            this.ZoneMapUI = obj;
            UI_Topbar a = this.ZonemapEntry.ActiveTopbarUI;
            this.TopbarUI = a;
        }

        /// <summary>
        /// Second step, run on the first continue click. It shows the buy-car arrow at alpha 1,
        /// clears the race selection, unlocks the car for purchase and its button, hides the
        /// overlay and restores the map screen's lock state. It then waits for the button click
        /// instead of finishing here.
        /// </summary>
        public void Crashers_StoryOverlay_OnContinuClicked()
        {
            this.StoryUI.OnContinuClicked -= new System.Action(this.Crashers_StoryOverlay_OnContinuClicked);
            this.ZonemapEntry.SetScreenElementAlpha("HighlightArrow_BUYCAR", this.ZoneMapUI, 1f);
            this.ZoneMapUI.DeselectRace();
            this.ZoneMapUI.PurchasableCarTutorialUnlock("Eagle");
            CanvasGroupData a = this.ZonemapEntry.UnlockScreenElement("Eagle_R_BTN", this.ZoneMapUI);
            HappyButton b = this.ZonemapEntry.GetButtonById("Eagle_R_BTN", this.ZoneMapUI);
            this.ZonemapEntry.UnlockButton(b);
            this.StoryUI.HideStoryOverlay();
            this.ZonemapEntry.ResetCanvasElement(this.CanvasGroup);
            HappyButton c = this.ZonemapEntry.GetButtonById("Eagle_R_BTN", this.ZoneMapUI);
            this.Eagle_R_BTN = c;
            // Subscribing on the stored instance lets the click handler detach from that same
            // button.
            this.Eagle_R_BTN.OnButtonClicked += new System.Action(this.Happy_UI_HappyButton_OnButtonClicked);
        }

        /// <summary>
        /// Hands the work to a routine run by TaskManager, because the step has to wait for the
        /// story overlay to load. The string is the name the routine runs under.
        /// </summary>
        public void Crashers_ZoneMapOverviewStateEntry_OnZoneMapSelectStateIsReady(UI_ZoneMap_ZoneSelect obj)
        {
            ZoneBuyCarReminder a = this;
            TaskManager.StartRoutine(a.Crashers_ZoneMapOverviewStateEntry_OnZoneMapSelectStateIsReady_Co(obj), "ZoneBuyCarReminder.Crashers_ZoneMapOverviewStateEntry_OnZoneMapSelectStateIsReady");
        }

        /// <summary>
        /// Final step: detaches from the button so further clicks do nothing here, then reports the
        /// tutorial tree as finished.
        /// </summary>
        public void Happy_UI_HappyButton_OnButtonClicked()
        {
            this.Eagle_R_BTN.OnButtonClicked -= new System.Action(this.Happy_UI_HappyButton_OnButtonClicked);
            this.ZonemapEntry.TreeFinished();
        }

        /// <summary>
        /// Runs once the overlay is loaded and expects ZoneMapUI and ZoneSelectUI to be stored
        /// already by the two ready handlers. It locks both screens, disables the top bar and shows
        /// the mentor line. The continue click carries the step forward.
        /// </summary>
        public void Crashers_TutorialStateEntry_OnStoryLoaded()
        {
            StoryOverlay a = this.ZonemapEntry.StoryOverlay;
            this.StoryUI = a;
            CanvasGroupData b = this.ZonemapEntry.LockScreen(this.ZoneMapUI);
            this.CanvasGroup = b;
            CanvasGroupData c = this.ZonemapEntry.LockScreen(this.ZoneSelectUI);
            this.ZoneSelectCanvas = c;
            this.ZonemapEntry.DisableTopBar();
            // The persistent unlock is written when the dialogue opens, before any click, not when
            // the step finishes.
            this.ZonemapEntry.SetPersistentUnlock(UnlockId.ZoneBuyCarReminderZoneDone, UnlockState.UnlockedNew);
            this.StoryUI.ShowCharacterLeft("Char_Cleaver", "Cleaver_Driver", "GARAGE_1_MENTOR");
            this.StoryUI.OnContinuClicked += new System.Action(this.Crashers_StoryOverlay_OnContinuClicked);
        }

        /// <summary>
        /// Must run before the entry raises these events, since a handler attached afterwards does
        /// not receive events already raised.
        /// </summary>
        public void RegisterEvents()
        {
            this.ZonemapEntry.OnZoneMapTutorialIsReady += new System.Action<UI_ZoneMap>(this.Crashers_ZoneMapOverviewStateEntry_OnZoneMapTutorialIsReady);
            this.ZonemapEntry.OnZoneMapSelectStateIsReady += new System.Action<UI_ZoneMap_ZoneSelect>(this.Crashers_ZoneMapOverviewStateEntry_OnZoneMapSelectStateIsReady);
            this.ZonemapEntry.OnStoryLoaded += new System.Action(this.Crashers_TutorialStateEntry_OnStoryLoaded);
        }

        /// <summary>
        /// Removes all three subscriptions for teardown. Removing a handler that is no longer
        /// attached leaves the event unchanged.
        /// </summary>
        public void UnregisterEvents()
        {
            this.ZonemapEntry.OnZoneMapTutorialIsReady -= new System.Action<UI_ZoneMap>(this.Crashers_ZoneMapOverviewStateEntry_OnZoneMapTutorialIsReady);
            this.ZonemapEntry.OnZoneMapSelectStateIsReady -= new System.Action<UI_ZoneMap_ZoneSelect>(this.Crashers_ZoneMapOverviewStateEntry_OnZoneMapSelectStateIsReady);
            this.ZonemapEntry.OnStoryLoaded -= new System.Action(this.Crashers_TutorialStateEntry_OnStoryLoaded);
        }

        /// <summary>
        /// Packs this instance and the zone-select UI from the event into a hand-written enumerator
        /// for TaskManager to step.
        /// </summary>
        private IEnumerator Crashers_ZoneMapOverviewStateEntry_OnZoneMapSelectStateIsReady_Co(UI_ZoneMap_ZoneSelect obj)
        {
            SelectStateIsReadyRoutine a = new SelectStateIsReadyRoutine();
            a.owner = this;
            a.obj = obj;
            return a;
        }

        /// <summary>
        /// Two-state enumerator: state 0 does the work and yields once, and state 1 or any other
        /// value ends it. Reset does nothing, so an instance cannot be replayed.
        /// </summary>
        private sealed class SelectStateIsReadyRoutine : IEnumerator
        {
            internal int state;

            internal object current;

            internal ZoneBuyCarReminder owner;

            internal UI_ZoneMap_ZoneSelect obj;

            internal string entryName;

            internal bool tutorialRunning;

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
                        // Detaches first so a second select-ready event does not start another
                        // routine.
                        this.owner.ZonemapEntry.OnZoneMapSelectStateIsReady -= new System.Action<UI_ZoneMap_ZoneSelect>(this.owner.Crashers_ZoneMapOverviewStateEntry_OnZoneMapSelectStateIsReady);
                        this.entryName = this.owner.ZonemapEntry.name;
                        // If SetTutorialRunning returns false for the entry's name, control breaks
                        // out to TreeFinished. For example, false leads to break, then
                        // TreeFinished, then return false, and no overlay is loaded.
                        this.tutorialRunning = this.owner.ZonemapEntry.SetTutorialRunning(this.entryName);
                        if (this.tutorialRunning)
                        {
                            this.owner.ZoneSelectUI = this.obj;
                            // Exposes the loader's YieldInstruction as Current for the runner to
                            // wait on. The rest of the flow continues in the story-loaded handler.
                            this.local = TaskManager.StartRoutine(this.owner.ZonemapEntry.Co_LoadStoryOverlay(), "Crashers.TutorialStateEntry.Co_LoadStoryOverlay");
                            this.current = this.local;
                            this.state = 1;
                            return true;
                        }
                        break;

                    case 1:
                        // On resume the routine ends without TreeFinished; the button click
                        // finishes the step instead.
                        return false;
                }

                // Reached only when the tutorial could not be started.
                this.owner.ZonemapEntry.TreeFinished();
                return false;
            }
        }
    }
}
