/*
 * Runs a one-time zone map tutorial that points the player at the multiplayer button. atc
 * subscribes to three events on ZonemapEntry and atd removes them, and each handler also detaches
 * itself when it runs. The zone-map handler stores ZoneMapUI, and the select-state handler starts
 * SelectStateRoutine, which claims the tutorial and stores ZoneSelectUI. The story-loaded handler
 * then locks both screens and shows the mentor line. Continuing the dialog highlights and unlocks
 * only the multiplayer button, and tapping it records the unlock, restores the saved canvas
 * groups, enters the race and ends the tree with TreeFinished.
 */
namespace Raltebex.Generated
{
    using Foundation;
    using Raltebex;
    using Happy.UI;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using UnityEngine;

    public class ZoneMapMultiplayerTutorial : CILRuntimeBase
    {
        [SpecialName]
        public Stack<int> atb;

        /// <summary>
        /// Event source and helper for every step. It must be assigned before atc runs, because atc
        /// and every handler dereference it.
        /// </summary>
        public Crashers.ZoneMapOverviewStateEntry ZonemapEntry;
        /// <summary>
        /// Set by the zone-map-ready handler. It is later passed to LockScreen, GetButtonById and
        /// SetScreenElementAlpha, and used to select and enter the race.
        /// </summary>
        private Crashers.UI_ZoneMap ZoneMapUI;
        private Crashers.StoryOverlay StoryUI;

        /// <summary>
        /// Canvas state returned when the zone map is locked at story load. It is handed back to
        /// ResetCanvasElement when the button is tapped.
        /// </summary>
        public Crashers.CanvasGroupData CanvasGroup;
        private Crashers.UI_ZoneMap_ZoneSelect ZoneSelectUI;

        /// <summary>
        /// Canvas state returned when the zone select screen is locked at story load. It is reset
        /// together with CanvasGroup.
        /// </summary>
        public Crashers.CanvasGroupData ZoneSelectCanvas;

        /// <summary>
        /// Filled in on the continue click. It is the only button whose click completes this
        /// tutorial.
        /// </summary>
        public HappyButton MultiplayerButton;

        public ZoneMapMultiplayerTutorial()
        {
            this.atb = new Stack<int>();
        }

        public void Crashers_ZoneMapOverviewStateEntry_OnZoneMapTutorialIsReady(Crashers.UI_ZoneMap obj)
        {
            // Removing a new delegate for the same instance and method matches the one added in
            // atc, so this handler runs at most once per subscription.
            this.ZonemapEntry.OnZoneMapTutorialIsReady -= new Action<Crashers.UI_ZoneMap>(this.Crashers_ZoneMapOverviewStateEntry_OnZoneMapTutorialIsReady);
            this.ZoneMapUI = obj;
        }

        public void Crashers_ZoneMapOverviewStateEntry_OnZoneMapSelectStateIsReady(Crashers.UI_ZoneMap_ZoneSelect obj)
        {
            ZoneMapMultiplayerTutorial tutorial = this;
            // The work is moved into SelectStateRoutine under TaskManager so it can yield on the
            // story overlay load.
            TaskManager.StartRoutine(tutorial.Crashers_ZoneMapOverviewStateEntry_OnZoneMapSelectStateIsReady_Co(obj), "ZoneMapMultiplayerTutorial.Crashers_ZoneMapOverviewStateEntry_OnZoneMapSelectStateIsReady");
        }

        public void Happy_UI_HappyButton_OnButtonClicked()
        {
            // Detaching first means a second tap cannot repeat the unlock, the race entry or
            // TreeFinished.
            this.MultiplayerButton.OnButtonClicked -= new Action(this.Happy_UI_HappyButton_OnButtonClicked);
            this.ZonemapEntry.LogFunnelEvent("nuf", "tap_multiplayer.png");
            // Alpha 0 hides the arrow that the continue click showed with alpha 1.
            this.ZonemapEntry.SetScreenElementAlpha("HighlightArrow_MULTIPLAYER", this.ZoneMapUI, 0f);
            this.ZonemapEntry.SetPersistentUnlock(Crashers.UnlockId.ZoneMultiplayerIntroDone, UnlockState.UnlockedNew);
            this.StoryUI.HideStoryOverlay();
            // Only the two groups saved in Crashers_TutorialStateEntry_OnStoryLoaded are reset
            // here. The lock results from the continue click live only in that method's locals.
            this.ZonemapEntry.ResetCanvasElement(this.CanvasGroup);
            this.ZonemapEntry.ResetCanvasElement(this.ZoneSelectCanvas);
            this.ZoneMapUI.EnterRace();
            this.ZonemapEntry.TreeFinished();
        }

        public void Crashers_StoryOverlay_OnContinuClicked()
        {
            this.StoryUI.OnContinuClicked -= new Action(this.Crashers_StoryOverlay_OnContinuClicked);
            // This hide keeps the top bar as it is. The full HideStoryOverlay is called only after
            // the button is tapped.
            this.StoryUI.HideStoryOverlayWithoutUnlockingTopbar();
            HappyButton button = this.ZonemapEntry.GetButtonById("BTN_MULTIPLAYER", this.ZoneMapUI);
            this.MultiplayerButton = button;
            // The whole zone map is locked again. Then the arrow is shown, and only the
            // BTN_MULTIPLAYER element and button are unlocked, so the tap subscribed below is the
            // only way forward.
            Crashers.CanvasGroupData data = this.ZonemapEntry.LockScreen(this.ZoneMapUI);
            this.ZonemapEntry.SetScreenElementAlpha("HighlightArrow_MULTIPLAYER", this.ZoneMapUI, 1f);
            Crashers.CanvasGroupData data2 = this.ZonemapEntry.UnlockScreenElement("BTN_MULTIPLAYER", this.ZoneMapUI);
            this.ZoneMapUI.SelectRace("MultiplayerLocation");
            this.ZonemapEntry.UnlockButton(this.MultiplayerButton);
            // Subscribed last, after the button has been unlocked and the multiplayer race
            // selected.
            this.MultiplayerButton.OnButtonClicked += new Action(this.Happy_UI_HappyButton_OnButtonClicked);
        }

        public void Crashers_TutorialStateEntry_OnStoryLoaded()
        {
            // Expects ZoneMapUI and ZoneSelectUI to have been set by the two earlier handlers,
            // because LockScreen receives those fields directly.
            Crashers.StoryOverlay storyUI = this.ZonemapEntry.StoryOverlay;
            this.StoryUI = storyUI;
            Crashers.CanvasGroupData data = this.ZonemapEntry.LockScreen(this.ZoneMapUI);
            this.CanvasGroup = data;
            Crashers.CanvasGroupData data2 = this.ZonemapEntry.LockScreen(this.ZoneSelectUI);
            this.ZoneSelectCanvas = data2;
            this.StoryUI.ShowCharacterLeft("Char_Cleaver", "Cleaver_Driver", "MULTIPLAYERUNLOCK_1_MENTOR");
            this.ZonemapEntry.LogFunnelEvent("nuf", "vh_zonemap_multiplayer.png");
            // The tutorial continues only through this subscription. Nothing more happens until
            // the player continues the dialog.
            this.StoryUI.OnContinuClicked += new Action(this.Crashers_StoryOverlay_OnContinuClicked);
        }

        public void atc()
        {
            // Only the three entry events are attached here. The story-continue and button
            // handlers are attached later, by the handlers themselves.
            this.ZonemapEntry.OnZoneMapTutorialIsReady += new Action<Crashers.UI_ZoneMap>(this.Crashers_ZoneMapOverviewStateEntry_OnZoneMapTutorialIsReady);
            this.ZonemapEntry.OnZoneMapSelectStateIsReady += new Action<Crashers.UI_ZoneMap_ZoneSelect>(this.Crashers_ZoneMapOverviewStateEntry_OnZoneMapSelectStateIsReady);
            this.ZonemapEntry.OnStoryLoaded += new Action(this.Crashers_TutorialStateEntry_OnStoryLoaded);
        }

        public void atd()
        {
            // Detaches the same three entry handlers that atc attached. The story-continue and
            // button-click handlers are not touched here.
            this.ZonemapEntry.OnZoneMapTutorialIsReady -= new Action<Crashers.UI_ZoneMap>(this.Crashers_ZoneMapOverviewStateEntry_OnZoneMapTutorialIsReady);
            this.ZonemapEntry.OnZoneMapSelectStateIsReady -= new Action<Crashers.UI_ZoneMap_ZoneSelect>(this.Crashers_ZoneMapOverviewStateEntry_OnZoneMapSelectStateIsReady);
            this.ZonemapEntry.OnStoryLoaded -= new Action(this.Crashers_TutorialStateEntry_OnStoryLoaded);
        }

        private IEnumerator Crashers_ZoneMapOverviewStateEntry_OnZoneMapSelectStateIsReady_Co(Crashers.UI_ZoneMap_ZoneSelect obj)
        {
            // Returns a SelectStateRoutine seeded with this instance and the select UI. Nothing in
            // it runs until TaskManager calls MoveNext.
            ZoneMapMultiplayerTutorial.SelectStateRoutine routine = new ZoneMapMultiplayerTutorial.SelectStateRoutine();
            routine.owner = this;
            routine.obj = obj;
            return routine;
        }

        /// <summary>
        /// Iterator driven by state: 0 runs the setup, 1 means the overlay load has already been
        /// yielded, and any other value ends it.
        /// </summary>
        private sealed class SelectStateRoutine : IEnumerator
        {
            internal int state;
            internal object current;
            internal ZoneMapMultiplayerTutorial owner;
            internal Crashers.UI_ZoneMap_ZoneSelect obj;
            internal string entryName;
            internal bool tutorialStarted;
            internal YieldInstruction loadRoutine;

            public SelectStateRoutine()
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

            /// <summary>
            /// First call: if SetTutorialRunning returns false, TreeFinished runs and iteration
            /// stops at once. Otherwise ZoneSelectUI is stored, the overlay load is yielded and
            /// state becomes 1. The next call returns false without TreeFinished, which leaves
            /// completion to the button tap.
            /// </summary>
            public bool MoveNext()
            {
                switch (this.state)
                {
                    default:
                        return false;

                    case 0:
                        this.owner.ZonemapEntry.OnZoneMapSelectStateIsReady -= new Action<Crashers.UI_ZoneMap_ZoneSelect>(this.owner.Crashers_ZoneMapOverviewStateEntry_OnZoneMapSelectStateIsReady);
                        this.entryName = this.owner.ZonemapEntry.name;
                        this.tutorialStarted = this.owner.ZonemapEntry.SetTutorialRunning(this.entryName);
                        if (this.tutorialStarted)
                        {
                            // Stored only on success, so ZoneSelectUI stays unset when the
                            // tutorial did not start.
                            this.owner.ZoneSelectUI = this.obj;
                            this.loadRoutine = TaskManager.StartRoutine(this.owner.ZonemapEntry.Co_LoadStoryOverlay(), "Crashers.TutorialStateEntry.Co_LoadStoryOverlay");
                            this.current = this.loadRoutine;
                            this.state = 1;
                            return true;
                        }
                        break;

                    case 1:
                        return false;
                }
                this.owner.ZonemapEntry.TreeFinished();
                return false;
            }
        }
    }
}
