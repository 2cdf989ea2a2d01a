/*
 * Guides the player to one button on the zone map and ends when it is clicked, with no continue
 * prompt. The same three events drive it: the tutorial-ready handler stores the map UI, and the
 * select-ready routine claims the tutorial and loads the story overlay. The story-loaded handler
 * then locks both screens, disables the top bar and highlights and unlocks "BTN_DARKWEB". It also
 * selects a location and waits for that button. No dialogue line or persistent unlock appears in
 * its handlers.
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
    public class ZoneMapDarkwebTutorial : CILRuntimeBase
    {
        [System.Runtime.CompilerServices.SpecialName]
        public Stack<int> CallStack = new System.Collections.Generic.Stack<int>();

        public ZoneMapOverviewStateEntry ZonemapEntry;

        /// <summary>
        /// Set by the tutorial-ready handler. The story-loaded and click handlers read it, so that
        /// event has to come first.
        /// </summary>
        private UI_ZoneMap ZoneMapUI;

        private StoryOverlay StoryUI;

        public CanvasGroupData CanvasGroup;

        private UI_ZoneMap_ZoneSelect ZoneSelectUI;

        public CanvasGroupData ZoneSelectCanvas;

        /// <summary>
        /// The button the step waits on. It is stored so the click handler can detach from the same
        /// instance.
        /// </summary>
        public HappyButton DarkwebButton;

        /// <summary>
        /// Stores the map UI, detaching first so a repeated event does not overwrite it.
        /// </summary>
        public void Crashers_ZoneMapOverviewStateEntry_OnZoneMapTutorialIsReady(UI_ZoneMap obj)
        {
            this.ZonemapEntry.OnZoneMapTutorialIsReady -= new System.Action<UI_ZoneMap>(this.Crashers_ZoneMapOverviewStateEntry_OnZoneMapTutorialIsReady);
            this.ZoneMapUI = obj;
        }

        /// <summary>
        /// Hands the work to a TaskManager routine, so the step can wait for the overlay to load.
        /// </summary>
        public void Crashers_ZoneMapOverviewStateEntry_OnZoneMapSelectStateIsReady(UI_ZoneMap_ZoneSelect obj)
        {
            ZoneMapDarkwebTutorial a = this;
            TaskManager.StartRoutine(a.Crashers_ZoneMapOverviewStateEntry_OnZoneMapSelectStateIsReady_Co(obj), "ZoneMapDarkwebTutorial.Crashers_ZoneMapOverviewStateEntry_OnZoneMapSelectStateIsReady");
        }

        /// <summary>
        /// Final step: detaches from the button, hides the arrow at alpha 0 (the reverse of the 1
        /// set on load) and then calls TreeFinished.
        /// </summary>
        public void Happy_UI_HappyButton_OnButtonClicked()
        {
            this.DarkwebButton.OnButtonClicked -= new System.Action(this.Happy_UI_HappyButton_OnButtonClicked);
            this.ZonemapEntry.SetScreenElementAlpha("HighlightArrow_DARKWEB", this.ZoneMapUI, 0f);
            this.ZonemapEntry.TreeFinished();
        }

        /// <summary>
        /// Runs after the overlay has loaded. It needs ZoneMapUI and ZoneSelectUI from the two
        /// ready handlers. The whole screen is locked first, and only the one button is then
        /// reopened, so it is the only control left to use.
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
            // Looked up before it is unlocked and subscribed, so all three calls act on the same
            // instance.
            HappyButton d = this.ZonemapEntry.GetButtonById("BTN_DARKWEB", this.ZoneMapUI);
            this.DarkwebButton = d;
            CanvasGroupData e = this.ZonemapEntry.LockScreen(this.ZoneMapUI);
            this.ZonemapEntry.SetScreenElementAlpha("HighlightArrow_DARKWEB", this.ZoneMapUI, 1f);
            CanvasGroupData f = this.ZonemapEntry.UnlockScreenElement("BTN_DARKWEB", this.ZoneMapUI);
            this.ZoneMapUI.SelectRace("DarkwebLocation");
            this.ZonemapEntry.UnlockButton(this.DarkwebButton);
            // Ends the setup; the step now waits for this click.
            this.DarkwebButton.OnButtonClicked += new System.Action(this.Happy_UI_HappyButton_OnButtonClicked);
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

            internal ZoneMapDarkwebTutorial owner;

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
                        // Detaches first so a repeated select-ready event does not start another
                        // routine.
                        this.owner.ZonemapEntry.OnZoneMapSelectStateIsReady -= new System.Action<UI_ZoneMap_ZoneSelect>(this.owner.Crashers_ZoneMapOverviewStateEntry_OnZoneMapSelectStateIsReady);
                        this.entryName = this.owner.ZonemapEntry.name;
                        // A false result breaks out to TreeFinished, and no overlay is loaded.
                        this.tutorialRunning = this.owner.ZonemapEntry.SetTutorialRunning(this.entryName);
                        if (this.tutorialRunning)
                        {
                            this.owner.ZoneSelectUI = this.obj;
                            // Exposes the loader's YieldInstruction as Current for the runner to
                            // wait on.
                            this.local = TaskManager.StartRoutine(this.owner.ZonemapEntry.Co_LoadStoryOverlay(), "Crashers.TutorialStateEntry.Co_LoadStoryOverlay");
                            this.current = this.local;
                            this.state = 1;
                            return true;
                        }
                        break;

                    case 1:
                        // Ends on resume; the button click finishes the step.
                        return false;
                }

                // Reached only when the tutorial could not be started.
                this.owner.ZonemapEntry.TreeFinished();
                return false;
            }
        }
    }
}
