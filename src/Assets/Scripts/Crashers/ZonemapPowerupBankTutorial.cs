/*
 * Runs a scripted zone-map walkthrough of the powerup bank as a chain of one-shot event handlers,
 * each of which detaches itself, changes arrows, locks or mentor lines, and then attaches the
 * handler for the next step. SubscribeEvents hooks three events on ZonemapEntry. The
 * zone-map-ready event stores ZoneMapUI. The zone-select-ready event starts a routine that calls
 * SetTutorialRunning and loads the story overlay. The story-loaded event locks both screens and
 * shows the first mentor line. The steps then run in this order: handler 4, OnPUPBankLoaded, the
 * unnumbered continue handler, OnPowerupSelected, handlers 1, 2 and 3, and the continue-button
 * click, which records PowerupBankIntroDone, restores both canvases and calls TreeFinished.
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
    public class ZonemapPowerupBankTutorial : CILRuntimeBase
    {
        [global::System.Runtime.CompilerServices.SpecialName]
        public Stack<global::System.Int32> stateStack = (new global::System.Collections.Generic.Stack<global::System.Int32>());
        /// <summary>
        /// Must be assigned before SubscribeEvents, which dereferences it; most steps read and
        /// write the tutorial through it.
        /// </summary>
        public global::Crashers.ZoneMapOverviewStateEntry ZonemapEntry;
        /// <summary>
        /// Set by the zone-map-ready handler; later passed to LockScreen and used to select the
        /// GrindLocation race.
        /// </summary>
        private global::Crashers.UI_ZoneMap ZoneMapUI;
        private global::Crashers.StoryOverlay StoryUI;
        /// <summary>
        /// Result of LockScreen on the zone map, kept so the final click can pass it back to
        /// ResetCanvasElement.
        /// </summary>
        public global::Crashers.CanvasGroupData CanvasGroup;
        /// <summary>
        /// Set only when the routine's SetTutorialRunning call returns true; each screen-element
        /// lookup by id in this class is made against it.
        /// </summary>
        private global::Crashers.UI_ZoneMap_ZoneSelect ZoneSelectUI;
        /// <summary>
        /// Result of LockScreen on the zone-select screen, handed back to ResetCanvasElement in the
        /// final step.
        /// </summary>
        public global::Crashers.CanvasGroupData ZoneSelectCanvas;
        public global::Happy.UI.HappyButton PUPButton;
        /// <summary>
        /// Kept so the click handler detaches from the same button instance it was attached to.
        /// </summary>
        public global::Happy.UI.HappyButton ContinueBTN;

        public void Crashers_ZoneMapOverviewStateEntry_OnZoneMapTutorialIsReady(global::Crashers.UI_ZoneMap obj)
        {
            // Detaching first makes this run once per subscription, so a later ready event does
            // not overwrite ZoneMapUI.
            ZonemapEntry.OnZoneMapTutorialIsReady -= new global::System.Action<global::Crashers.UI_ZoneMap>(this.Crashers_ZoneMapOverviewStateEntry_OnZoneMapTutorialIsReady);
            ZoneMapUI = obj;
        }

        public void Crashers_ZoneMapOverviewStateEntry_OnZoneMapSelectStateIsReady(global::Crashers.UI_ZoneMap_ZoneSelect obj)
        {
            var t_this = this;
            // The work runs as a routine so it can wait on the story overlay load; the string is
            // the name the routine is started under.
            global::Foundation.TaskManager.StartRoutine((global::System.Collections.IEnumerator)t_this.Crashers_ZoneMapOverviewStateEntry_OnZoneMapSelectStateIsReady_Co(obj), "ZonemapPowerupBankTutorial.Crashers_ZoneMapOverviewStateEntry_OnZoneMapSelectStateIsReady");
        }

        /// <summary>
        /// Step after OnPUPBankLoaded: unlocks BTN_TURBO and hides the overlay while the top bar
        /// stays locked, then waits for a powerup to be picked instead of another continue.
        /// </summary>
        public void Crashers_StoryOverlay_OnContinuClicked()
        {
            StoryUI.OnContinuClicked -= new global::System.Action(this.Crashers_StoryOverlay_OnContinuClicked);
            var t_unlockedScreenElement = ZonemapEntry.UnlockScreenElement("BTN_TURBO", ZoneSelectUI);
            StoryUI.HideStoryOverlayWithoutUnlockingTopbar();
            // OnPowerupSelected is static, so this subscription lives on the type and keeps this
            // instance reachable until the handler removes itself.
            global::Crashers.UIPopupPUPBank.OnPowerupSelected += new global::System.Action(this.Crashers_UIPopupPUPBank_OnPowerupSelected);
        }

        /// <summary>
        /// Step after OnPowerupSelected; it only swaps the mentor line to PUPSHOP_09 and chains
        /// handler 2.
        /// </summary>
        public void Crashers_StoryOverlay_OnContinuClicked_1()
        {
            StoryUI.OnContinuClicked -= new global::System.Action(this.Crashers_StoryOverlay_OnContinuClicked_1);
            StoryUI.ShowCharacterLeft("Char_Cleaver", "Cleaver_Driver", "PUPSHOP_09_MENTOR");
            StoryUI.OnContinuClicked += new global::System.Action(this.Crashers_StoryOverlay_OnContinuClicked_2);
        }

        /// <summary>
        /// Logs the end of the value explanation together with the PUPSHOP_11 line, then waits on
        /// handler 3.
        /// </summary>
        public void Crashers_StoryOverlay_OnContinuClicked_2()
        {
            StoryUI.OnContinuClicked -= new global::System.Action(this.Crashers_StoryOverlay_OnContinuClicked_2);
            StoryUI.ShowCharacterLeft("Char_Cleaver", "Cleaver_Driver", "PUPSHOP_11_MENTOR");
            ZonemapEntry.LogFunnelEvent("nuf", "vh_pupbank_val_explanation_ended.png");
            StoryUI.OnContinuClicked += new global::System.Action(this.Crashers_StoryOverlay_OnContinuClicked_3);
        }

        /// <summary>
        /// Moves the hint from ARROW_TURBO_EQ to ARROW_IF, shows a floating call-to-action with the
        /// two vectors as given, and unlocks BTN_CONTINUE. No further OnContinuClicked handler is
        /// attached, so from here progress waits on the button's own click.
        /// </summary>
        public void Crashers_StoryOverlay_OnContinuClicked_3()
        {
            StoryUI.OnContinuClicked -= new global::System.Action(this.Crashers_StoryOverlay_OnContinuClicked_3);
            ZonemapEntry.SetScreenElementAlpha("ARROW_TURBO_EQ", ZoneSelectUI, 0.0f);
            ZonemapEntry.SetScreenElementAlpha("ARROW_IF", ZoneSelectUI, 1f);
            StoryUI.ShowFloatingCTA("PUPSHOP_10_MENTOR", new UnityEngine.Vector2(0.0f, 600f), new UnityEngine.Vector2(800f, 150f));
            var t_unlockedScreenElement = ZonemapEntry.UnlockScreenElement("BTN_CONTINUE", ZoneSelectUI);
            // The button is fetched after it is unlocked and is stored in ContinueBTN so the click
            // handler can detach from the same instance.
            var t_buttonById = ZonemapEntry.GetButtonById("BTN_CONTINUE", ZoneSelectUI);
            ContinueBTN = t_buttonById;
            ContinueBTN.OnButtonClicked += new global::System.Action(this.Happy_UI_HappyButton_OnButtonClicked);
        }

        /// <summary>
        /// First continue after PUPSHOP_06: hides the overlay without unlocking the top bar, logs
        /// the intro, selects the GrindLocation race and shows PUPArrow.
        /// </summary>
        public void Crashers_StoryOverlay_OnContinuClicked_4()
        {
            StoryUI.OnContinuClicked -= new global::System.Action(this.Crashers_StoryOverlay_OnContinuClicked_4);
            StoryUI.HideStoryOverlayWithoutUnlockingTopbar();
            ZonemapEntry.LogFunnelEvent("nuf", "vh_pupbank_intro.png");
            ZoneMapUI.SelectRace("GrindLocation");
            ZonemapEntry.SetScreenElementAlpha("PUPArrow", ZoneSelectUI, 1f);
            // Disables the GameObject behind PUPButton and enables the parent GameObject of
            // PUPButton_Eq, so the parent is switched on rather than the element itself; then
            // PUPButton_Eq is unlocked.
            var t_screenElementById = ZonemapEntry.GetScreenElementById("PUPButton", ZoneSelectUI);
            UnityEngine.GameObject t_gameObject = ((UnityEngine.Component)t_screenElementById).gameObject;
            ZonemapEntry.DisableGameObject(t_gameObject);
            var t_screenElementById2 = ZonemapEntry.GetScreenElementById("PUPButton_Eq", ZoneSelectUI);
            UnityEngine.Transform t_transform = ((UnityEngine.Component)t_screenElementById2).transform;
            UnityEngine.Transform t_parent = t_transform.parent;
            UnityEngine.GameObject t_gameObject2 = ((UnityEngine.Component)t_parent).gameObject;
            ZonemapEntry.EnableGameObject(t_gameObject2);
            var t_unlockedScreenElement = ZonemapEntry.UnlockScreenElement("PUPButton_Eq", ZoneSelectUI);
            // The bank load is awaited through a static event on the UI_ZoneMap_ZoneSelect type,
            // not through the ZoneSelectUI instance.
            global::Crashers.UI_ZoneMap_ZoneSelect.OnPUPBankLoaded += new global::System.Action(this.Crashers_UI_ZoneMap_ZoneSelect_OnPUPBankLoaded);
        }

        /// <summary>
        /// Runs once when the bank loads: swaps PUPArrow for ARROW_TURBO, shows PUPSHOP_07 and
        /// hands control to the unnumbered continue handler.
        /// </summary>
        public void Crashers_UI_ZoneMap_ZoneSelect_OnPUPBankLoaded()
        {
            global::Crashers.UI_ZoneMap_ZoneSelect.OnPUPBankLoaded -= new global::System.Action(this.Crashers_UI_ZoneMap_ZoneSelect_OnPUPBankLoaded);
            ZonemapEntry.LogFunnelEvent("nuf", "vh_pupbank_opened.png");
            ZonemapEntry.SetScreenElementAlpha("PUPArrow", ZoneSelectUI, 0f);
            ZonemapEntry.SetScreenElementAlpha("ARROW_TURBO", ZoneSelectUI, 1f);
            StoryUI.ShowCharacterLeft("Char_Cleaver", "Cleaver_Driver", "PUPSHOP_07_MENTOR");
            StoryUI.OnContinuClicked += new global::System.Action(this.Crashers_StoryOverlay_OnContinuClicked);
        }

        /// <summary>
        /// Runs once when a powerup is chosen: moves the arrow from ARROW_TURBO to ARROW_TURBO_EQ,
        /// unlocks BTN_TURBO_EQ and starts the continue steps 1, 2 and 3.
        /// </summary>
        public void Crashers_UIPopupPUPBank_OnPowerupSelected()
        {
            global::Crashers.UIPopupPUPBank.OnPowerupSelected -= new global::System.Action(this.Crashers_UIPopupPUPBank_OnPowerupSelected);
            ZonemapEntry.LogFunnelEvent("nuf", "vh_pupbank_selectedpup.png");
            ZonemapEntry.SetScreenElementAlpha("ARROW_TURBO", ZoneSelectUI, 0f);
            ZonemapEntry.SetScreenElementAlpha("ARROW_TURBO_EQ", ZoneSelectUI, 1f);
            var t_unlockedScreenElement = ZonemapEntry.UnlockScreenElement("BTN_TURBO_EQ", ZoneSelectUI);
            StoryUI.ShowCharacterLeft("Char_Cleaver", "Cleaver_Driver", "PUPSHOP_08_MENTOR");
            StoryUI.OnContinuClicked += new global::System.Action(this.Crashers_StoryOverlay_OnContinuClicked_1);
        }

        /// <summary>
        /// Final step: records PowerupBankIntroDone as UnlockedNew and hides the overlay with
        /// HideStoryOverlay, whereas earlier steps used the top-bar-keeping variant. It then
        /// returns both LockScreen results and ends the tree.
        /// </summary>
        public void Happy_UI_HappyButton_OnButtonClicked()
        {
            ContinueBTN.OnButtonClicked -= new global::System.Action(this.Happy_UI_HappyButton_OnButtonClicked);
            ZonemapEntry.LogFunnelEvent("nuf", "vh_pupbank_popup_closed.png");
            ZonemapEntry.SetScreenElementAlpha("ARROW_IF", ZoneSelectUI, 0f);
            ZonemapEntry.SetPersistentUnlock(global::Crashers.UnlockId.PowerupBankIntroDone, UnlockState.UnlockedNew);
            StoryUI.HideStoryOverlay();
            ZonemapEntry.ResetCanvasElement(CanvasGroup);
            ZonemapEntry.ResetCanvasElement(ZoneSelectCanvas);
            ZonemapEntry.TreeFinished();
        }

        /// <summary>
        /// Locks the screens stored by the two earlier events; if the zone-map-ready event has not
        /// fired yet, LockScreen gets ZoneMapUI's default of null. Unlike the other handlers it
        /// does not detach itself, so it stays attached until UnsubscribeEvents.
        /// </summary>
        public void Crashers_TutorialStateEntry_OnStoryLoaded()
        {
            var t_storyOverlay = ZonemapEntry.StoryOverlay;
            StoryUI = t_storyOverlay;
            var t_canvasGroupData = ZonemapEntry.LockScreen(ZoneMapUI);
            CanvasGroup = t_canvasGroupData;
            var t_canvasGroupData2 = ZonemapEntry.LockScreen(ZoneSelectUI);
            ZoneSelectCanvas = t_canvasGroupData2;
            ZonemapEntry.DisableTopBar();
            StoryUI.ShowCharacterLeft("Char_Cleaver", "Cleaver_Driver", "PUPSHOP_06_MENTOR");
            StoryUI.OnContinuClicked += new global::System.Action(this.Crashers_StoryOverlay_OnContinuClicked_4);
        }

        /// <summary>
        /// Attaches only the three entry-level events; every later step is attached from inside the
        /// chain.
        /// </summary>
        public void SubscribeEvents()
        {
            ZonemapEntry.OnZoneMapTutorialIsReady += new global::System.Action<global::Crashers.UI_ZoneMap>(this.Crashers_ZoneMapOverviewStateEntry_OnZoneMapTutorialIsReady);
            ZonemapEntry.OnZoneMapSelectStateIsReady += new global::System.Action<global::Crashers.UI_ZoneMap_ZoneSelect>(this.Crashers_ZoneMapOverviewStateEntry_OnZoneMapSelectStateIsReady);
            ZonemapEntry.OnStoryLoaded += new global::System.Action(this.Crashers_TutorialStateEntry_OnStoryLoaded);
        }

        /// <summary>
        /// Removing a handler that has already detached itself has no effect. Handlers attached
        /// mid-chain to StoryUI, ContinueBTN or the static events are not removed here.
        /// </summary>
        public void UnsubscribeEvents()
        {
            ZonemapEntry.OnZoneMapTutorialIsReady -= new global::System.Action<global::Crashers.UI_ZoneMap>(this.Crashers_ZoneMapOverviewStateEntry_OnZoneMapTutorialIsReady);
            ZonemapEntry.OnZoneMapSelectStateIsReady -= new global::System.Action<global::Crashers.UI_ZoneMap_ZoneSelect>(this.Crashers_ZoneMapOverviewStateEntry_OnZoneMapSelectStateIsReady);
            ZonemapEntry.OnStoryLoaded -= new global::System.Action(this.Crashers_TutorialStateEntry_OnStoryLoaded);
        }

        /// <summary>
        /// Builds the routine object and gives it the owner and the zone-select screen; no work
        /// runs until the first MoveNext.
        /// </summary>
        private IEnumerator Crashers_ZoneMapOverviewStateEntry_OnZoneMapSelectStateIsReady_Co(global::Crashers.UI_ZoneMap_ZoneSelect obj)
        {
            SelectStateIsReadyRoutine t_routine2;
            var t_routine = (t_routine2 = new global::Raltebex.Generated.ZonemapPowerupBankTutorial.SelectStateIsReadyRoutine());
            t_routine2.owner = this;
            t_routine2.obj = obj;
            return t_routine;
        }

        public ZonemapPowerupBankTutorial()
        {
        }

        /// <summary>
        /// Two-state iterator: state 0 does all the work and state 1 ends the routine.
        /// </summary>
        private sealed class SelectStateIsReadyRoutine : IEnumerator
        {
            internal global::System.Int32 state;
            internal global::System.Object current;
            internal global::Raltebex.Generated.ZonemapPowerupBankTutorial owner;
            internal global::Crashers.UI_ZoneMap_ZoneSelect obj;
            internal global::System.String entryName;
            /// <summary>
            /// Result of SetTutorialRunning; it decides between loading the overlay and finishing
            /// the tree.
            /// </summary>
            internal global::System.Boolean tutorialStarted;
            /// <summary>
            /// The load routine's instruction, exposed through current for the runner to wait on.
            /// </summary>
            internal global::UnityEngine.YieldInstruction local;

            public SelectStateIsReadyRoutine()
                : base()
            {
            }

            /// <summary>
            /// Does nothing, so the state is kept and a reset routine does not start over.
            /// </summary>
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
                        // Detaches the select-ready handler first, so a repeated select-ready
                        // event does not start a second routine.
                        owner.ZonemapEntry.OnZoneMapSelectStateIsReady -= new global::System.Action<global::Crashers.UI_ZoneMap_ZoneSelect>(owner.Crashers_ZoneMapOverviewStateEntry_OnZoneMapSelectStateIsReady);
                        entryName = ((UnityEngine.Object)owner.ZonemapEntry).name;
                        // The call is keyed by the entry object's name. A false result breaks out
                        // of the switch to TreeFinished without locking anything.
                        tutorialStarted = owner.ZonemapEntry.SetTutorialRunning(entryName);
                        if (tutorialStarted)
                        {
                            // ZoneSelectUI is stored before the overlay loads, so the story-loaded
                            // handler can lock it.
                            owner.ZoneSelectUI = obj;
                            local = global::Foundation.TaskManager.StartRoutine(owner.ZonemapEntry.Co_LoadStoryOverlay(), "Crashers.TutorialStateEntry.Co_LoadStoryOverlay");
                            // The runner waits on this value; the next MoveNext lands in state 1
                            // and ends the routine.
                            current = local;
                            state = 1;
                            return true;
                        }

                        break;
                    case 1:
                        return false;
                }

                // Reached only after a false SetTutorialRunning, because case 1 and default return
                // directly.
                owner.ZonemapEntry.TreeFinished();
                return false;
            }
        }
    }
}
