/*
 * Runs a short zone-map tutorial that points the player at the powerup shop button in the top bar,
 * built as a chain of one-shot handlers on ZonemapEntry, StoryUI and one button. The
 * zone-map-ready event stores ZoneMapUI. The zone-select-ready event starts a routine that calls
 * SetTutorialRunning and either loads the story overlay or ends the tree. The story-loaded event
 * locks both screens, stores the active top bar and shows PUPSHOP_01. Two continues later the
 * highlighted shop button is wired up, and its click restores both canvases and calls
 * TreeFinished.
 */
using Crashers;
using Foundation;
using Happy.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Raltebex.Generated
{
    public class ZonemapPowerupShopTutorial : CILRuntimeBase
    {
        [global::System.Runtime.CompilerServices.SpecialName]
        public Stack<global::System.Int32> stateStack = (new global::System.Collections.Generic.Stack<global::System.Int32>());
        /// <summary>
        /// Must be assigned before SubscribeEvents, which dereferences it.
        /// </summary>
        public global::Crashers.ZoneMapOverviewStateEntry ZonemapEntry;
        private global::Crashers.UI_ZoneMap ZoneMapUI;
        private global::Crashers.StoryOverlay StoryUI;
        /// <summary>
        /// LockScreen results for the zone map and zone-select screen, kept until the final click
        /// hands them to ResetCanvasElement.
        /// </summary>
        public global::Crashers.CanvasGroupData CanvasGroup;
        private global::Crashers.UI_ZoneMap_ZoneSelect ZoneSelectUI;
        public global::Crashers.CanvasGroupData ZoneSelectCanvas;
        /// <summary>
        /// Read from ActiveTopbarUI when the story loads; the highlight arrow and the shop button
        /// are both looked up on it rather than on ZoneSelectUI.
        /// </summary>
        public global::Crashers.UI_Topbar TopbarUI;
        /// <summary>
        /// Kept so the click handler detaches from the same button it was attached to.
        /// </summary>
        public global::Happy.UI.HappyButton PUPShopBTN;

        public void Crashers_ZoneMapOverviewStateEntry_OnZoneMapTutorialIsReady(global::Crashers.UI_ZoneMap obj)
        {
            // Detaches first so ZoneMapUI is set once per subscription.
            ZonemapEntry.OnZoneMapTutorialIsReady -= new global::System.Action<global::Crashers.UI_ZoneMap>(this.Crashers_ZoneMapOverviewStateEntry_OnZoneMapTutorialIsReady);
            ZoneMapUI = obj;
        }

        /// <summary>
        /// Second line: swaps PUPSHOP_01 for PUPSHOP_02 and chains handler 1.
        /// </summary>
        public void Crashers_StoryOverlay_OnContinuClicked()
        {
            StoryUI.OnContinuClicked -= new global::System.Action(this.Crashers_StoryOverlay_OnContinuClicked);
            StoryUI.ShowCharacterLeft("Char_Cleaver", "Cleaver_Driver", "PUPSHOP_02_MENTOR");
            StoryUI.OnContinuClicked += new global::System.Action(this.Crashers_StoryOverlay_OnContinuClicked_1);
        }

        public void Crashers_ZoneMapOverviewStateEntry_OnZoneMapSelectStateIsReady(global::Crashers.UI_ZoneMap_ZoneSelect obj)
        {
            var t_this = this;
            // Runs as a routine so it can wait on the story overlay load.
            global::Foundation.TaskManager.StartRoutine((global::System.Collections.IEnumerator)t_this.Crashers_ZoneMapOverviewStateEntry_OnZoneMapSelectStateIsReady_Co(obj), "ZonemapPowerupShopTutorial.Crashers_ZoneMapOverviewStateEntry_OnZoneMapSelectStateIsReady");
        }

        /// <summary>
        /// Last step: hides the highlight arrow and the overlay, then hands both LockScreen results
        /// back before TreeFinished.
        /// </summary>
        public void Happy_UI_HappyButton_OnButtonClicked()
        {
            PUPShopBTN.OnButtonClicked -= new global::System.Action(this.Happy_UI_HappyButton_OnButtonClicked);
            ZonemapEntry.SetScreenElementAlpha("HighlightArrow_PUPSHOP", TopbarUI, 0f);
            StoryUI.HideStoryOverlay();
            ZonemapEntry.ResetCanvasElement(CanvasGroup);
            ZonemapEntry.ResetCanvasElement(ZoneSelectCanvas);
            ZonemapEntry.TreeFinished();
        }

        /// <summary>
        /// Hides the overlay but keeps the top bar locked, then shows the arrow. It calls
        /// SetTopBarState with only the fifth flag true, where the story-loaded step had set all
        /// five to false.
        /// </summary>
        public void Crashers_StoryOverlay_OnContinuClicked_1()
        {
            StoryUI.OnContinuClicked -= new global::System.Action(this.Crashers_StoryOverlay_OnContinuClicked_1);
            StoryUI.HideStoryOverlayWithoutUnlockingTopbar();
            ZonemapEntry.SetScreenElementAlpha("HighlightArrow_PUPSHOP", TopbarUI, 1f);
            ZonemapEntry.SetTopBarState(false, false, false, false, true);
            // Fetched after the top-bar state change and kept in PUPShopBTN so the click handler
            // removes itself from this same instance.
            var t_buttonById = ZonemapEntry.GetButtonById("Highlight_PUPShop_BTN", TopbarUI);
            PUPShopBTN = t_buttonById;
            ZonemapEntry.LogFunnelEvent("nuf", "vh_btnclicked_zonemap_pupshop.png");
            PUPShopBTN.OnButtonClicked += new global::System.Action(this.Happy_UI_HappyButton_OnButtonClicked);
        }

        /// <summary>
        /// Locks the screens stored by the two earlier events. It does not detach itself, so it
        /// stays attached until UnsubscribeEvents.
        /// </summary>
        public void Crashers_TutorialStateEntry_OnStoryLoaded()
        {
            var t_storyOverlay = ZonemapEntry.StoryOverlay;
            StoryUI = t_storyOverlay;
            var t_canvasGroupData = ZonemapEntry.LockScreen(ZoneMapUI);
            CanvasGroup = t_canvasGroupData;
            var t_canvasGroupData2 = ZonemapEntry.LockScreen(ZoneSelectUI);
            ZoneSelectCanvas = t_canvasGroupData2;
            var t_activeTopbarUI = ZonemapEntry.ActiveTopbarUI;
            TopbarUI = t_activeTopbarUI;
            // All five top-bar flags are false while the first two lines play.
            ZonemapEntry.SetTopBarState(false, false, false, false, false);
            StoryUI.ShowCharacterLeft("Char_Cleaver", "Cleaver_Driver", "PUPSHOP_01_MENTOR");
            ZonemapEntry.LogFunnelEvent("nuf", "vh_started_zonemap_pupshop.png");
            StoryUI.OnContinuClicked += new global::System.Action(this.Crashers_StoryOverlay_OnContinuClicked);
        }

        /// <summary>
        /// ZonemapEntry must be set first; the later handlers are attached from inside the chain.
        /// </summary>
        public void SubscribeEvents()
        {
            ZonemapEntry.OnZoneMapTutorialIsReady += new global::System.Action<global::Crashers.UI_ZoneMap>(this.Crashers_ZoneMapOverviewStateEntry_OnZoneMapTutorialIsReady);
            ZonemapEntry.OnZoneMapSelectStateIsReady += new global::System.Action<global::Crashers.UI_ZoneMap_ZoneSelect>(this.Crashers_ZoneMapOverviewStateEntry_OnZoneMapSelectStateIsReady);
            ZonemapEntry.OnStoryLoaded += new global::System.Action(this.Crashers_TutorialStateEntry_OnStoryLoaded);
        }

        /// <summary>
        /// Removing an already self-detached handler has no effect; handlers on StoryUI or
        /// PUPShopBTN are not touched.
        /// </summary>
        public void UnsubscribeEvents()
        {
            ZonemapEntry.OnZoneMapTutorialIsReady -= new global::System.Action<global::Crashers.UI_ZoneMap>(this.Crashers_ZoneMapOverviewStateEntry_OnZoneMapTutorialIsReady);
            ZonemapEntry.OnZoneMapSelectStateIsReady -= new global::System.Action<global::Crashers.UI_ZoneMap_ZoneSelect>(this.Crashers_ZoneMapOverviewStateEntry_OnZoneMapSelectStateIsReady);
            ZonemapEntry.OnStoryLoaded -= new global::System.Action(this.Crashers_TutorialStateEntry_OnStoryLoaded);
        }

        /// <summary>
        /// Builds the routine object with the owner and screen; nothing runs until the first
        /// MoveNext.
        /// </summary>
        private IEnumerator Crashers_ZoneMapOverviewStateEntry_OnZoneMapSelectStateIsReady_Co(global::Crashers.UI_ZoneMap_ZoneSelect obj)
        {
            SelectStateIsReadyRoutine t_routine2;
            var t_routine = (t_routine2 = new global::Raltebex.Generated.ZonemapPowerupShopTutorial.SelectStateIsReadyRoutine());
            t_routine2.owner = this;
            t_routine2.obj = obj;
            return t_routine;
        }

        public ZonemapPowerupShopTutorial()
        {
        }

        /// <summary>
        /// Two-state iterator: state 0 does the work and state 1 ends it; Reset leaves the state
        /// unchanged.
        /// </summary>
        private sealed class SelectStateIsReadyRoutine : IEnumerator
        {
            internal global::System.Int32 state;
            internal global::System.Object current;
            internal global::Raltebex.Generated.ZonemapPowerupShopTutorial owner;
            internal global::Crashers.UI_ZoneMap_ZoneSelect obj;
            internal global::System.String entryName;
            internal global::System.Boolean tutorialStarted;
            internal global::UnityEngine.YieldInstruction local;

            public SelectStateIsReadyRoutine()
                : base()
            {
            }

            public void Reset()
            {
            }

            global::System.Object IEnumerator.Current { get { return current; } }

            public bool MoveNext()
            {
                switch (state)
                {
                    default:
                        return false;
                    case 0:
                        // Detaching first keeps a repeated select-ready event from starting a
                        // second routine.
                        owner.ZonemapEntry.OnZoneMapSelectStateIsReady -= new global::System.Action<global::Crashers.UI_ZoneMap_ZoneSelect>(owner.Crashers_ZoneMapOverviewStateEntry_OnZoneMapSelectStateIsReady);
                        entryName = ((UnityEngine.Object)owner.ZonemapEntry).name;
                        // A false result skips the overlay load and reaches TreeFinished below the
                        // switch.
                        tutorialStarted = owner.ZonemapEntry.SetTutorialRunning(entryName);
                        if (tutorialStarted)
                        {
                            // Stored only on success, before the load, so the story-loaded handler
                            // can lock this screen.
                            owner.ZoneSelectUI = obj;
                            local = global::Foundation.TaskManager.StartRoutine(owner.ZonemapEntry.Co_LoadStoryOverlay(), "Crashers.TutorialStateEntry.Co_LoadStoryOverlay");
                            // The runner waits on this value; the next MoveNext is state 1, which
                            // returns false.
                            current = local;
                            state = 1;
                            return true;
                        }

                        break;
                    case 1:
                        return false;
                }

                // Reached only when SetTutorialRunning returned false.
                owner.ZonemapEntry.TreeFinished();
                return false;
            }
        }
    }
}
