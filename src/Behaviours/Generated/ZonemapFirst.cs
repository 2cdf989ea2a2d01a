/*
 * Plays the zone-map intro as a chain of three floating continue prompts, then selects the main
 * location and ends. The same three events drive it: the tutorial-ready handler stores the map UI,
 * and the select-ready routine claims the tutorial and loads the story overlay. The story-loaded
 * handler locks both screens, disables the top bar, highlights the control arrow and shows the
 * first prompt. Each continue handler detaches itself and attaches the next, so one click moves on
 * one prompt. The order runs from story loaded to OnContinuClicked, then OnContinuClicked_1, then
 * OnContinuClicked_2. The last handler undoes the setup and calls TreeFinished.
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
    public class ZonemapFirst : CILRuntimeBase
    {
        [System.Runtime.CompilerServices.SpecialName]
        public Stack<int> CallStack = new System.Collections.Generic.Stack<int>();

        public ZoneMapOverviewStateEntry ZonemapEntry;

        /// <summary>
        /// Set by the tutorial-ready handler and read by the story-loaded handler and the final
        /// continue handler.
        /// </summary>
        private UI_ZoneMap ZoneMapUI;

        private StoryOverlay StoryUI;

        /// <summary>
        /// Lock state of the map screen, taken on load and reset by the final continue handler.
        /// </summary>
        public CanvasGroupData CanvasGroup;

        private UI_ZoneMap_ZoneSelect ZoneSelectUI;

        public CanvasGroupData ZoneSelectCanvas;

        /// <summary>
        /// Stores the map UI, detaching first so a repeated event does not overwrite it.
        /// </summary>
        public void Crashers_ZoneMapOverviewStateEntry_OnZoneMapTutorialIsReady(UI_ZoneMap obj)
        {
            this.ZonemapEntry.OnZoneMapTutorialIsReady -= new System.Action<UI_ZoneMap>(this.Crashers_ZoneMapOverviewStateEntry_OnZoneMapTutorialIsReady);
            this.ZoneMapUI = obj;
        }

        /// <summary>
        /// First click: logs a funnel event and shows the second prompt, then passes the next click
        /// to OnContinuClicked_1.
        /// </summary>
        public void Crashers_StoryOverlay_OnContinuClicked()
        {
            this.StoryUI.OnContinuClicked -= new System.Action(this.Crashers_StoryOverlay_OnContinuClicked);
            this.ZonemapEntry.LogFunnelEvent("nuf", "vh_zone_restricted.png");
            // The first Vector2 (-600, 30) is the same for all three prompts. Only the second
            // changes: 220 on load, 375 here and 240 in the third.
            this.StoryUI.ShowFloatingContinueCTA("Worldmap_2B_Mentor", new Vector2(-600f, 30f), new Vector2(500f, 375f));
            this.StoryUI.OnContinuClicked += new System.Action(this.Crashers_StoryOverlay_OnContinuClicked_1);
        }

        /// <summary>
        /// Second click: shows the third prompt and passes the next click to OnContinuClicked_2.
        /// </summary>
        public void Crashers_StoryOverlay_OnContinuClicked_1()
        {
            this.StoryUI.OnContinuClicked -= new System.Action(this.Crashers_StoryOverlay_OnContinuClicked_1);
            this.StoryUI.ShowFloatingContinueCTA("Worldmap_3B_Mentor", new Vector2(-600f, 30f), new Vector2(500f, 240f));
            this.StoryUI.OnContinuClicked += new System.Action(this.Crashers_StoryOverlay_OnContinuClicked_2);
        }

        /// <summary>
        /// Third click ends the intro. It selects "MainLocation", hides the arrow at alpha 0 (the
        /// reverse of the 1 set on load), records ZoneMapIntroDone, hides the overlay and restores
        /// both lock states. TreeFinished comes last, after the screens have been restored.
        /// </summary>
        public void Crashers_StoryOverlay_OnContinuClicked_2()
        {
            this.StoryUI.OnContinuClicked -= new System.Action(this.Crashers_StoryOverlay_OnContinuClicked_2);
            this.ZoneMapUI.SelectRace("MainLocation");
            this.ZonemapEntry.SetScreenElementAlpha("HighlightArrow_CONTROL", this.ZoneMapUI, 0f);
            this.ZonemapEntry.SetPersistentUnlock(Crashers.UnlockId.ZoneMapIntroDone, UnlockState.UnlockedNew);
            this.StoryUI.HideStoryOverlay();
            this.ZonemapEntry.ResetCanvasElement(this.CanvasGroup);
            this.ZonemapEntry.ResetCanvasElement(this.ZoneSelectCanvas);
            this.ZonemapEntry.TreeFinished();
        }

        public void Crashers_StoryOverlay_OnContinuClicked_3()
        {
            this.StoryUI.OnContinuClicked -= new System.Action(this.Crashers_StoryOverlay_OnContinuClicked_3);
            this.ZonemapEntry.LogFunnelEvent("nuf", "vlad_taunt.png");
            this.StoryUI.ShowCharacterLeft("Char_Gang", "Gang_Driver", "Worldmap_4a_Gang");
            this.StoryUI.OnContinuClicked += new System.Action(this.Crashers_StoryOverlay_OnContinuClicked_4);
        }

        public void Crashers_StoryOverlay_OnContinuClicked_4()
        {
            this.StoryUI.OnContinuClicked -= new System.Action(this.Crashers_StoryOverlay_OnContinuClicked_4);
            this.ZonemapEntry.LogFunnelEvent("nuf", "gang_challenge.png");
            this.ZoneMapUI.SelectRace("MainLocation");
            this.ZonemapEntry.SetScreenElementAlpha("HighlightArrow_CONTROL", this.ZoneMapUI, 0f);
            this.ZonemapEntry.SetPersistentUnlock(Crashers.UnlockId.ZoneMapIntroDone, UnlockState.UnlockedNew);
            this.StoryUI.HideStoryOverlay();
            this.ZonemapEntry.ResetCanvasElement(this.CanvasGroup);
            this.ZonemapEntry.ResetCanvasElement(this.ZoneSelectCanvas);
            this.ZonemapEntry.TreeFinished();
        }

        /// <summary>
        /// Hands the work to a TaskManager routine, so the step can wait for the overlay to load.
        /// </summary>
        public void Crashers_ZoneMapOverviewStateEntry_OnZoneMapSelectStateIsReady(UI_ZoneMap_ZoneSelect obj)
        {
            ZonemapFirst a = this;
            TaskManager.StartRoutine(a.Crashers_ZoneMapOverviewStateEntry_OnZoneMapSelectStateIsReady_Co(obj), "ZonemapFirst.Crashers_ZoneMapOverviewStateEntry_OnZoneMapSelectStateIsReady");
        }

        /// <summary>
        /// Expects ZoneMapUI and ZoneSelectUI to be stored already by the two ready handlers. The
        /// lock states taken here are reset only by the final continue handler.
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
            this.ZonemapEntry.SetScreenElementAlpha("HighlightArrow_CONTROL", this.ZoneMapUI, 1f);
            this.StoryUI.ShowFloatingContinueCTA("Worldmap_1_Mentor", new Vector2(-600f, 30f), new Vector2(500f, 220f));
            // Starts the continue chain. Each later handler swaps itself for the next, so only one
            // of them is attached at a time.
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
        /// Removes all three subscriptions; removing one already detached has no effect. Any
        /// continue handler still attached to StoryUI stays attached.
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
        /// does nothing, so an instance cannot be replayed.
        /// </summary>
        private sealed class SelectStateIsReadyRoutine : IEnumerator
        {
            internal int state;

            internal object current;

            internal ZonemapFirst owner;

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
                        // A false result breaks out to TreeFinished, and no overlay or prompt is
                        // shown.
                        this.tutorialRunning = this.owner.ZonemapEntry.SetTutorialRunning(this.entryName);
                        if (this.tutorialRunning)
                        {
                            this.owner.ZoneSelectUI = this.obj;
                            // Exposes the loader's YieldInstruction as Current for the runner to
                            // wait on. The prompts continue from the story-loaded handler.
                            this.local = TaskManager.StartRoutine(this.owner.ZonemapEntry.Co_LoadStoryOverlay(), "Crashers.TutorialStateEntry.Co_LoadStoryOverlay");
                            this.current = this.local;
                            this.state = 1;
                            return true;
                        }
                        break;

                    case 1:
                        // Ends on resume; the last continue click finishes the step.
                        return false;
                }

                // Reached only when SetTutorialRunning returned false.
                this.owner.ZonemapEntry.TreeFinished();
                return false;
            }
        }
    }
}
