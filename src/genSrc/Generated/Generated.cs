/*
 * Scripted tutorial steps for the hideout and arena screens, each driven by events from a
 * state-entry object (HideoutStateEntry or ArenaStateEntry). Every class subscribes in OnEnable to
 * that entry's "tutorial is ready" event and, if it shows story text, to OnStoryLoaded; later
 * steps are chained by having each handler unsubscribe itself and subscribe the next one, usually
 * on the story overlay's Continue click or a button click. Steps that must wait run as coroutines
 * through Foundation.TaskManager.StartRoutine. Fields filled in early handlers, such as the screen
 * overview and the story overlay, are read by later ones, so the chain order matters, and most
 * chains end by calling TreeFinished on the entry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Raltebex.Generated
{
    /// <summary>
    /// Dark-web step: once the hideout is ready it loads the story overlay, locks the screen and
    /// shows a mentor line. On Continue it unlocks and highlights only the dark-web button. When
    /// the entry reports the dark-web state is ready, it removes the highlight, restores the top
    /// bar and finishes the tree.
    /// </summary>
    public class HideoutFourth : CILRuntimeBase
    {
        /// <summary>
        /// Public so it can be assigned from outside; it must be set before OnEnable runs, because
        /// OnEnable dereferences it to subscribe.
        /// </summary>
        public Crashers.HideoutStateEntry HideoutStateEntry;
        /// <summary>
        /// Taken from the ready event's argument in the coroutine, and passed to every
        /// screen-element call made by the later handlers.
        /// </summary>
        private Crashers.UI_Hideout_Overview HideoutOverview;
        private Crashers.StoryOverlay StoryOverlay;
        /// <summary>
        /// Holds the data returned by LockScreen when the story loads.
        /// </summary>
        private Crashers.CanvasGroupData CanvasGroup;
        /// <summary>
        /// Runs its body as a coroutine because it must yield until the story overlay has loaded;
        /// the string argument labels the routine for TaskManager.
        /// </summary>
        public void Crashers_HideoutStateEntry_OnHideoutTutorialIsReady(Crashers.UI_Hideout_Overview obj) {
            HideoutFourth staticScriptingRef = this;
            Foundation.TaskManager.StartRoutine(staticScriptingRef.Crashers_HideoutStateEntry_OnHideoutTutorialIsReady_Co(obj), "HideoutFourth.Crashers_HideoutStateEntry_OnHideoutTutorialIsReady");
        }
        public void Crashers_StoryOverlay_OnContinuClicked() {
            // Unsubscribing first makes this a one-shot step, so a second Continue click cannot
            // run it again. Removal works with a new delegate because C# delegate equality
            // compares the target and the method.
            StoryOverlay.OnContinuClicked -= new Action(Crashers_StoryOverlay_OnContinuClicked);
            // The screen was locked in the story-loaded handler, so only this one button becomes
            // usable again. The returned data is not kept.
            Crashers.CanvasGroupData tmp_generatedCILVar0 = HideoutStateEntry.UnlockScreenElement("Darkweb_BTN", HideoutOverview);
            HideoutStateEntry.HighlightScreenElement("Darkweb_BTN", HideoutOverview);
            HideoutStateEntry.SetScreenElementAlpha("HighlightArrow_DARKWEB", HideoutOverview, 1f);
            HideoutStateEntry.DisableTopBar();
            // The two vectors are passed unchanged as the CTA's position arguments.
            StoryOverlay.ShowFloatingCTA("DARKNET_2_CTA", new UnityEngine.Vector2(125f, 200f), new UnityEngine.Vector2(0f, 0f));
            HideoutStateEntry.LogFunnelEvent("nuf", "tap_darkweb.png");
            // The next step waits for the entry's dark-web event rather than for another Continue
            // click.
            HideoutStateEntry.OnDarkWebStateIsReady += new Action<System.String>(Crashers_TutorialEntry_OnDarkWebStateIsReady);
        }
        public void Crashers_TutorialEntry_OnDarkWebStateIsReady(string obj) {
            // Undoes the highlight and arrow set in the Continue handler and re-enables the top
            // bar before ending the tree.
            HideoutStateEntry.OnDarkWebStateIsReady -= new Action<System.String>(Crashers_TutorialEntry_OnDarkWebStateIsReady);
            HideoutStateEntry.UnHighlightScreenElement("Darkweb_BTN", HideoutOverview);
            HideoutStateEntry.SetScreenElementAlpha("HighlightArrow_DARKWEB", HideoutOverview, 0f);
            HideoutStateEntry.EnableTopBar();
            HideoutStateEntry.TreeFinished();
        }
        /// <summary>
        /// Must run before any other use of the StoryOverlay field, because it is the only place
        /// that field is read from the entry.
        /// </summary>
        public void Crashers_TutorialStateEntry_OnStoryLoaded() {
            Crashers.StoryOverlay tmp_generatedCILVar1 = HideoutStateEntry.StoryOverlay;
            StoryOverlay = tmp_generatedCILVar1;
            StoryOverlay.HideStoryOverlay();
            // Depends on HideoutOverview, which the coroutine assigns before it starts loading the
            // story overlay.
            Crashers.CanvasGroupData tmp_generatedCILVar2 = HideoutStateEntry.LockScreen(HideoutOverview);
            CanvasGroup = tmp_generatedCILVar2;
            StoryOverlay.ShowCharacterLeft("Char_Cleaver", "Cleaver_Driver", "Darknet_1_Mentor");
            HideoutStateEntry.LogFunnelEvent("nuf", "vh_depravity.png");
            // Starts the Continue chain; nothing else happens until the player taps Continue.
            StoryOverlay.OnContinuClicked += new Action(Crashers_StoryOverlay_OnContinuClicked);
        }
        public void OnEnable() {
            HideoutStateEntry.OnHideoutTutorialIsReady += new Action<Crashers.UI_Hideout_Overview>(Crashers_HideoutStateEntry_OnHideoutTutorialIsReady);
            HideoutStateEntry.OnStoryLoaded += new Action(Crashers_TutorialStateEntry_OnStoryLoaded);
        }
        /// <summary>
        /// Removes only the two entry subscriptions made in OnEnable; the chained subscriptions are
        /// each removed by their own handler when it fires.
        /// </summary>
        public void OnDisable() {
            HideoutStateEntry.OnHideoutTutorialIsReady -= new Action<Crashers.UI_Hideout_Overview>(Crashers_HideoutStateEntry_OnHideoutTutorialIsReady);
            HideoutStateEntry.OnStoryLoaded -= new Action(Crashers_TutorialStateEntry_OnStoryLoaded);
        }
        /// <summary>
        /// Unsubscribes so the tutorial starts once, stores the overview before the load so later
        /// handlers can use it, then yields until the load routine completes.
        /// </summary>
        private IEnumerator Crashers_HideoutStateEntry_OnHideoutTutorialIsReady_Co(Crashers.UI_Hideout_Overview obj) {
            {
                HideoutStateEntry.OnHideoutTutorialIsReady -= new Action<Crashers.UI_Hideout_Overview>(Crashers_HideoutStateEntry_OnHideoutTutorialIsReady);
                HideoutOverview = obj;
                YieldInstruction tmp_generatedCILVar0 = Foundation.TaskManager.StartRoutine(HideoutStateEntry.Co_LoadStoryOverlay(), "Crashers.TutorialStateEntry.Co_LoadStoryOverlay");
                yield return tmp_generatedCILVar0;
            }
        }
        
        /// <summary>
        /// Each instance gets its own empty stack of integers.
        /// </summary>
        public System.Collections.Generic.Stack<System.Int32> RuntimeStack = new System.Collections.Generic.Stack<System.Int32>();
    }
}
namespace Raltebex.Generated
{
    /// <summary>
    /// First-install intro: a chain of mentor lines, a jump to the car dealer at the light weight
    /// class, and two persistent unlocks. The handler suffixes do not match the run order: the
    /// story-loaded handler is followed by OnContinuClicked, then _3, then _1, then _2.
    /// </summary>
    public class HideoutSecond : CILRuntimeBase
    {
        public Crashers.HideoutStateEntry HideoutStateEntry;
        private Crashers.StoryOverlay StoryOverlay;
        private Crashers.UI_Hideout_Overview HideoutOverview;
        /// <summary>
        /// Second line of the intro, showing Intro_9B, which hands off to the _3 handler.
        /// </summary>
        public void Crashers_StoryOverlay_OnContinuClicked() {
            StoryOverlay.OnContinuClicked -= new Action(Crashers_StoryOverlay_OnContinuClicked);
            StoryOverlay.ShowCharacterLeft("Char_Cleaver", "Cleaver_Driver", "Intro_9B_Mentor");
            StoryOverlay.OnContinuClicked += new Action(Crashers_StoryOverlay_OnContinuClicked_3);
        }
        /// <summary>
        /// Fourth step, showing Intro_10b; the next Continue click starts the car-dealer coroutine.
        /// </summary>
        public void Crashers_StoryOverlay_OnContinuClicked_1() {
            StoryOverlay.OnContinuClicked -= new Action(Crashers_StoryOverlay_OnContinuClicked_1);
            HideoutStateEntry.LogFunnelEvent("nuf", "vh_purchase_lw.png");
            StoryOverlay.ShowCharacterLeft("Char_Cleaver", "Cleaver_Driver", "Intro_10b_Mentor");
            StoryOverlay.OnContinuClicked += new Action(Crashers_StoryOverlay_OnContinuClicked_2);
        }
        public void Crashers_HideoutStateEntry_OnHideoutTutorialIsReady(Crashers.UI_Hideout_Overview obj) {
            HideoutSecond staticScriptingRef = this;
            Foundation.TaskManager.StartRoutine(staticScriptingRef.Crashers_HideoutStateEntry_OnHideoutTutorialIsReady_Co(obj), "HideoutSecond.Crashers_HideoutStateEntry_OnHideoutTutorialIsReady");
        }
        /// <summary>
        /// Runs as a coroutine because the last step waits for the car-dealer navigation to finish.
        /// </summary>
        public void Crashers_StoryOverlay_OnContinuClicked_2() {
            HideoutSecond staticScriptingRef = this;
            Foundation.TaskManager.StartRoutine(staticScriptingRef.Crashers_StoryOverlay_OnContinuClicked_2_Co(), "HideoutSecond.Crashers_StoryOverlay_OnContinuClicked_2");
        }
        /// <summary>
        /// Third step, showing Intro_10a. The reward unlock is written here, so it is already set
        /// even if the player never gets past the next two lines.
        /// </summary>
        public void Crashers_StoryOverlay_OnContinuClicked_3() {
            StoryOverlay.OnContinuClicked -= new Action(Crashers_StoryOverlay_OnContinuClicked_3);
            HideoutStateEntry.LogFunnelEvent("nuf", "vh_get_own_car.png");
            StoryOverlay.ShowCharacterLeft("Char_Cleaver", "Cleaver_Driver", "Intro_10a_Mentor");
            HideoutStateEntry.SetPersistentUnlock(Crashers.UnlockId.IntroTutorialReward, UnlockState.UnlockedOld);
            StoryOverlay.OnContinuClicked += new Action(Crashers_StoryOverlay_OnContinuClicked_1);
        }
        /// <summary>
        /// First mentor line once the overlay has loaded; the overlay reference is cached here for
        /// every later step.
        /// </summary>
        public void Crashers_TutorialStateEntry_OnStoryLoaded() {
            Crashers.StoryOverlay tmp_generatedCILVar2 = HideoutStateEntry.StoryOverlay;
            StoryOverlay = tmp_generatedCILVar2;
            StoryOverlay.ShowCharacterLeft("Char_Cleaver", "Cleaver_Driver", "Intro_9_Mentor");
            StoryOverlay.OnContinuClicked += new Action(Crashers_StoryOverlay_OnContinuClicked);
        }
        public void OnEnable() {
            HideoutStateEntry.OnHideoutTutorialIsReady += new Action<Crashers.UI_Hideout_Overview>(Crashers_HideoutStateEntry_OnHideoutTutorialIsReady);
            HideoutStateEntry.OnStoryLoaded += new Action(Crashers_TutorialStateEntry_OnStoryLoaded);
        }
        public void OnDisable() {
            HideoutStateEntry.OnHideoutTutorialIsReady -= new Action<Crashers.UI_Hideout_Overview>(Crashers_HideoutStateEntry_OnHideoutTutorialIsReady);
            HideoutStateEntry.OnStoryLoaded -= new Action(Crashers_TutorialStateEntry_OnStoryLoaded);
        }
        /// <summary>
        /// Gatekeeper for the chain. For example, with FirstInstall unlocked and SetTutorialRunning
        /// true, it stores the overview, loads the overlay and stops without finishing, because the
        /// chain finishes later. With FirstInstall unlocked but SetTutorialRunning false, it
        /// finishes the tree at once. With FirstInstall not unlocked, it returns without calling
        /// TreeFinished.
        /// </summary>
        private IEnumerator Crashers_HideoutStateEntry_OnHideoutTutorialIsReady_Co(Crashers.UI_Hideout_Overview obj) {
            {
                HideoutStateEntry.OnHideoutTutorialIsReady -= new Action<Crashers.UI_Hideout_Overview>(Crashers_HideoutStateEntry_OnHideoutTutorialIsReady);
                var tmp_generatedCILVar0 = HideoutStateEntry.IsUnlocked(Crashers.UnlockId.FirstInstall);
                if (tmp_generatedCILVar0) {
                    string name = HideoutStateEntry.name;
                    var tmp_generatedCILVar1 = HideoutStateEntry.SetTutorialRunning(name);
                    if (tmp_generatedCILVar1) {
                        HideoutOverview = obj;
                        YieldInstruction tmp_generatedCILVar2 = Foundation.TaskManager.StartRoutine(HideoutStateEntry.Co_LoadStoryOverlay(), "Crashers.TutorialStateEntry.Co_LoadStoryOverlay");
                        yield return tmp_generatedCILVar2;
                        // Stops here so the TreeFinished below runs only when SetTutorialRunning
                        // refused.
                        yield break;
                    }
                    HideoutStateEntry.TreeFinished();
                }
            }
        }
        /// <summary>
        /// Waits for the dealer routine to complete, so ShowCarAllowed is set and the tree is
        /// finished only after the navigation.
        /// </summary>
        private IEnumerator Crashers_StoryOverlay_OnContinuClicked_2_Co() {
            {
                StoryOverlay.OnContinuClicked -= new Action(Crashers_StoryOverlay_OnContinuClicked_2);
                HideoutStateEntry.LogFunnelEvent("nuf", "vh_discount.png");
                YieldInstruction tmp_generatedCILVar0 = Foundation.TaskManager.StartRoutine(HideoutStateEntry.GotoCarDealerAtWeightClass(Crashers.WeightClass.Light), "Crashers.HideoutStateEntry.GotoCarDealerAtWeightClass");
                yield return tmp_generatedCILVar0;
                HideoutStateEntry.SetPersistentUnlock(Crashers.UnlockId.ShowCarAllowed, UnlockState.UnlockedOld);
                HideoutStateEntry.TreeFinished();
            }
        }
        
        public System.Collections.Generic.Stack<System.Int32> RuntimeStack = new System.Collections.Generic.Stack<System.Int32>();
    }
}
namespace Raltebex.Generated
{
    /// <summary>
    /// Post-second-race step: a mentor line picked by the race result, then a highlighted upgrade
    /// button. Tapping that button waits for the upgrade state, then finishes the tree.
    /// </summary>
    public class HideoutThird : CILRuntimeBase
    {
        public Crashers.HideoutStateEntry HideoutStateEntry;
        private Crashers.StoryOverlay StoryOverlay;
        private Crashers.UI_Hideout_Overview HideoutOverview;
        /// <summary>
        /// Public field, overwritten in the Continue handler with the button found on the overview.
        /// </summary>
        public Happy.UI.HappyButton UpgradeButton;
        public void Crashers_StoryOverlay_OnContinuClicked() {
            StoryOverlay.OnContinuClicked -= new Action(Crashers_StoryOverlay_OnContinuClicked);
            HideoutStateEntry.LogFunnelEvent("nuf", "vh_upgrade_prompt.png");
            // Locks the whole overview first, so that the single UnlockScreenElement call below
            // leaves only the upgrade button usable.
            Crashers.CanvasGroupData tmp_generatedCILVar0 = HideoutStateEntry.LockScreen(HideoutOverview);
            HideoutStateEntry.DisableTopBar();
            Crashers.CanvasGroupData tmp_generatedCILVar1 = HideoutStateEntry.UnlockScreenElement("Upgrade_BTN", HideoutOverview);
            HideoutStateEntry.HighlightScreenElement("Upgrade_BTN", HideoutOverview);
            HideoutStateEntry.SetScreenElementAlpha("HighlightArrow_UPGRADES", HideoutOverview, 1f);
            StoryOverlay.ShowFloatingCTA("Intro_17_CTA", new UnityEngine.Vector2(-305f, 200f), new UnityEngine.Vector2(600f, 100f));
            Happy.UI.HappyButton tmp_generatedCILVar2 = HideoutStateEntry.GetButtonById("Upgrade_BTN", HideoutOverview);
            UpgradeButton = tmp_generatedCILVar2;
            // The click handler is attached only when the looked-up button is valid; otherwise
            // nothing in this class advances the chain past this point.
            bool tmp_generatedCILVar3 = Selrania.Utils.IsObjectValid(tmp_generatedCILVar2);
            if (tmp_generatedCILVar3) {
                UpgradeButton.OnButtonClicked += new Action(Happy_UI_HappyButton_OnButtonClicked);
            }}
        public void Crashers_HideoutStateEntry_OnHideoutTutorialIsReady(Crashers.UI_Hideout_Overview obj) {
            HideoutThird staticScriptingRef = this;
            Foundation.TaskManager.StartRoutine(staticScriptingRef.Crashers_HideoutStateEntry_OnHideoutTutorialIsReady_Co(obj), "HideoutThird.Crashers_HideoutStateEntry_OnHideoutTutorialIsReady");
        }
        /// <summary>
        /// Final step: unsubscribes itself and finishes the tree once the entry signals the upgrade
        /// state is ready.
        /// </summary>
        public void Crashers_TutorialEntry_OnUpgradeStateIsReady(string obj) {
            HideoutStateEntry.OnUpgradeStateIsReady -= new Action<System.String>(Crashers_TutorialEntry_OnUpgradeStateIsReady);
            HideoutStateEntry.TreeFinished();
        }
        /// <summary>
        /// Removes the upgrade highlight and arrow set in the Continue handler, then waits for the
        /// upgrade state instead of finishing right away.
        /// </summary>
        public void Happy_UI_HappyButton_OnButtonClicked() {
            UpgradeButton.OnButtonClicked -= new Action(Happy_UI_HappyButton_OnButtonClicked);
            HideoutStateEntry.UnHighlightScreenElement("Upgrade_BTN", HideoutOverview);
            HideoutStateEntry.SetScreenElementAlpha("HighlightArrow_UPGRADES", HideoutOverview, 0f);
            HideoutStateEntry.LogFunnelEvent("nuf", "tap_upgrade.png");
            HideoutStateEntry.OnUpgradeStateIsReady += new Action<System.String>(Crashers_TutorialEntry_OnUpgradeStateIsReady);
        }
        /// <summary>
        /// Won is checked before lost, so if both unlocks are set the Intro_15 line is shown. If
        /// neither is set, the method returns before subscribing to Continue, and the chain does
        /// not advance.
        /// </summary>
        public void Crashers_TutorialStateEntry_OnStoryLoaded() {
            Crashers.StoryOverlay tmp_generatedCILVar4 = HideoutStateEntry.StoryOverlay;
            StoryOverlay = tmp_generatedCILVar4;
            var tmp_generatedCILVar5 = HideoutStateEntry.IsUnlocked(Crashers.UnlockId.SecondRaceWon);
            if (tmp_generatedCILVar5) {
                StoryOverlay.ShowCharacterLeft("Char_Cleaver", "Cleaver_Driver", "Intro_15_Mentor");
            } else {
                var tmp_generatedCILVar6 = HideoutStateEntry.IsUnlocked(Crashers.UnlockId.SecondRaceLost);
                if (tmp_generatedCILVar6) {
                    StoryOverlay.ShowCharacterLeft("Char_Cleaver", "Cleaver_Driver", "Intro_16_Mentor");
                } else {
                    return;
                }
            }
            StoryOverlay.OnContinuClicked += new Action(Crashers_StoryOverlay_OnContinuClicked);
        }
        public void OnEnable() {
            HideoutStateEntry.OnHideoutTutorialIsReady += new Action<Crashers.UI_Hideout_Overview>(Crashers_HideoutStateEntry_OnHideoutTutorialIsReady);
            HideoutStateEntry.OnStoryLoaded += new Action(Crashers_TutorialStateEntry_OnStoryLoaded);
        }
        public void OnDisable() {
            HideoutStateEntry.OnHideoutTutorialIsReady -= new Action<Crashers.UI_Hideout_Overview>(Crashers_HideoutStateEntry_OnHideoutTutorialIsReady);
            HideoutStateEntry.OnStoryLoaded -= new Action(Crashers_TutorialStateEntry_OnStoryLoaded);
        }
        /// <summary>
        /// Same gate as in HideoutSecond but without the FirstInstall check: if SetTutorialRunning
        /// is true it loads the overlay and leaves finishing to the chain; otherwise it finishes
        /// the tree at once.
        /// </summary>
        private IEnumerator Crashers_HideoutStateEntry_OnHideoutTutorialIsReady_Co(Crashers.UI_Hideout_Overview obj) {
            {
                HideoutStateEntry.OnHideoutTutorialIsReady -= new Action<Crashers.UI_Hideout_Overview>(Crashers_HideoutStateEntry_OnHideoutTutorialIsReady);
                string name = HideoutStateEntry.name;
                var tmp_generatedCILVar0 = HideoutStateEntry.SetTutorialRunning(name);
                if (tmp_generatedCILVar0) {
                    HideoutOverview = obj;
                    YieldInstruction tmp_generatedCILVar1 = Foundation.TaskManager.StartRoutine(HideoutStateEntry.Co_LoadStoryOverlay(), "Crashers.TutorialStateEntry.Co_LoadStoryOverlay");
                    yield return tmp_generatedCILVar1;
                    yield break;
                }
                HideoutStateEntry.TreeFinished();
            }
        }
        
        public System.Collections.Generic.Stack<System.Int32> RuntimeStack = new System.Collections.Generic.Stack<System.Int32>();
    }
}
namespace Raltebex.Generated
{
    /// <summary>
    /// Highlights the Crash button when the hideout is ready and finishes the tree when that button
    /// is clicked; no story overlay or SetTutorialRunning check is involved.
    /// </summary>
    public class HideoutTutorialHighlight : CILRuntimeBase
    {
        public Crashers.HideoutStateEntry HideoutEntry;
        public Crashers.UI_Hideout_Overview HideoutUI;
        public Happy.UI.HappyButton HappyCrashBTN;
        /// <summary>
        /// One-shot: it unsubscribes, caches the overview and button, and attaches the click
        /// handler only if the button is valid. If it is not valid, the highlight stays and this
        /// class never calls TreeFinished.
        /// </summary>
        public void Crashers_HideoutStateEntry_OnHideoutTutorialIsReady(Crashers.UI_Hideout_Overview obj) {
            HideoutEntry.OnHideoutTutorialIsReady -= new Action<Crashers.UI_Hideout_Overview>(Crashers_HideoutStateEntry_OnHideoutTutorialIsReady);
            HideoutUI = obj;
            HideoutEntry.HighlightScreenElement("Crash_BTN", HideoutUI);
            Happy.UI.HappyButton tmp_generatedCILVar3 = HideoutEntry.GetButtonById("Crash_BTN", HideoutUI);
            HappyCrashBTN = tmp_generatedCILVar3;
            bool tmp_generatedCILVar4 = Selrania.Utils.IsObjectValid(tmp_generatedCILVar3);
            if (tmp_generatedCILVar4) {
                HappyCrashBTN.OnButtonClicked += new Action(Happy_UI_HappyButton_OnButtonClicked);
            }}
        /// <summary>
        /// Unsubscribes from the button so that later clicks do not unhighlight or finish the tree
        /// again.
        /// </summary>
        public void Happy_UI_HappyButton_OnButtonClicked() {
            HappyCrashBTN.OnButtonClicked -= new Action(Happy_UI_HappyButton_OnButtonClicked);
            HideoutEntry.UnHighlightScreenElement("Crash_BTN", HideoutUI);
            HideoutEntry.TreeFinished();
        }
        public void OnEnable() {
            HideoutEntry.OnHideoutTutorialIsReady += new Action<Crashers.UI_Hideout_Overview>(Crashers_HideoutStateEntry_OnHideoutTutorialIsReady);
        }
        public void OnDisable() {
            HideoutEntry.OnHideoutTutorialIsReady -= new Action<Crashers.UI_Hideout_Overview>(Crashers_HideoutStateEntry_OnHideoutTutorialIsReady);
        }
        
        public System.Collections.Generic.Stack<System.Int32> RuntimeStack = new System.Collections.Generic.Stack<System.Int32>();
    }
}
namespace Raltebex.Generated
{
    /// <summary>
    /// Locks the dark-web button on the hideout overview when the tutorial may run; the tree is
    /// finished in both branches.
    /// </summary>
    public class HideoutUILocks : CILRuntimeBase
    {
        public Crashers.UI_Hideout_Overview HideoutOverview;
        public Crashers.HideoutStateEntry HideoutEntry;
        public Crashers.CanvasGroupData CanvasGroup;
        /// <summary>
        /// Both outcomes end with TreeFinished. The element lookup and lock happen only when
        /// SetTutorialRunning returns true, and the lock data is kept in the public CanvasGroup
        /// field.
        /// </summary>
        public void Crashers_HideoutStateEntry_OnHideoutTutorialIsReady(Crashers.UI_Hideout_Overview obj) {
            HideoutEntry.OnHideoutTutorialIsReady -= new Action<Crashers.UI_Hideout_Overview>(Crashers_HideoutStateEntry_OnHideoutTutorialIsReady);
            string name = HideoutEntry.name;
            var tmp_generatedCILVar4 = HideoutEntry.SetTutorialRunning(name);
            if (tmp_generatedCILVar4) {
                HideoutOverview = obj;
                UnityEngine.UI.Graphic tmp_generatedCILVar5 = HideoutEntry.GetScreenElementById("Darkweb_BTN", HideoutOverview);
                Crashers.CanvasGroupData tmp_generatedCILVar6 = HideoutEntry.LockScreenElement(tmp_generatedCILVar5);
                CanvasGroup = tmp_generatedCILVar6;
                HideoutEntry.TreeFinished();
            } else {
                HideoutEntry.TreeFinished();
            }}
        public void OnEnable() {
            HideoutEntry.OnHideoutTutorialIsReady += new Action<Crashers.UI_Hideout_Overview>(Crashers_HideoutStateEntry_OnHideoutTutorialIsReady);
        }
        public void OnDisable() {
            HideoutEntry.OnHideoutTutorialIsReady -= new Action<Crashers.UI_Hideout_Overview>(Crashers_HideoutStateEntry_OnHideoutTutorialIsReady);
        }
        
        public System.Collections.Generic.Stack<System.Int32> RuntimeStack = new System.Collections.Generic.Stack<System.Int32>();
    }
}
namespace Raltebex.Generated
{
    /// <summary>
    /// Arena multiplayer intro: it waits for the arena tutorial and overview, loads the story
    /// overlay and locks the screen. It then steps through four mentor lines while moving a
    /// highlight arrow from ladder to tickets to crate, and finally resets the lock and highlights
    /// the crash button.
    /// </summary>
    public class MultiplayerIntro : CILRuntimeBase
    {
        public Crashers.ArenaStateEntry ArenaEntry;
        private Crashers.UI_Arena ArenaUI;
        private Crashers.StoryOverlay StoryUI;
        /// <summary>
        /// Holds the lock data from LockScreen, so the final step can pass it to
        /// ResetCanvasElement.
        /// </summary>
        private Crashers.CanvasGroupData ArenaCanvas;
        private Crashers.UI_Topbar TopbarUI;
        private Crashers.CanvasGroupData TopbarCanvas;
        /// <summary>
        /// ForceUnlockTutorial and the ZoneMultiplayerIntroDone unlock run before the
        /// SetTutorialRunning check, so they take effect even when the tutorial does not run and
        /// the tree is finished here.
        /// </summary>
        public void Crashers_ArenaStateEntry_OnArenaTutorialIsReady(Crashers.UI_Arena obj) {
            ArenaEntry.OnArenaTutorialIsReady -= new Action<Crashers.UI_Arena>(Crashers_ArenaStateEntry_OnArenaTutorialIsReady);
            ArenaEntry.ForceUnlockTutorial();
            ArenaEntry.SetPersistentUnlock(Crashers.UnlockId.ZoneMultiplayerIntroDone, UnlockState.UnlockedNew);
            string name = ArenaEntry.name;
            var tmp_generatedCILVar3 = ArenaEntry.SetTutorialRunning(name);
            if (tmp_generatedCILVar3) {
                ArenaUI = obj;
                // ArenaUI is stored before waiting on the overview event, so the story-loaded
                // handler can lock it.
                ArenaEntry.OnArenaOverviewIsReady += new Action(Crashers_ArenaStateEntry_OnArenaOverviewIsReady);
            } else {
                ArenaEntry.TreeFinished();
            }}
        /// <summary>
        /// Each Continue step hides the previous arrow (none on this first step), shows the next
        /// line and arrow, then subscribes the following step.
        /// </summary>
        public void Crashers_StoryOverlay_OnContinuClicked() {
            StoryUI.OnContinuClicked -= new Action(Crashers_StoryOverlay_OnContinuClicked);
            StoryUI.ShowCharacterLeft("Char_Cleaver", "Cleaver_Driver", "Multiplayer_2_Mentor");
            ArenaEntry.LogFunnelEvent("nuf", "vh_mp_right_player.png");
            ArenaEntry.SetScreenElementAlpha("HighlightArrow_LADDER", ArenaUI, 1f);
            StoryUI.OnContinuClicked += new Action(Crashers_StoryOverlay_OnContinuClicked_1);
        }
        public void Crashers_StoryOverlay_OnContinuClicked_1() {
            StoryUI.OnContinuClicked -= new Action(Crashers_StoryOverlay_OnContinuClicked_1);
            ArenaEntry.SetScreenElementAlpha("HighlightArrow_LADDER", ArenaUI, 0f);
            StoryUI.ShowCharacterLeft("Char_Cleaver", "Cleaver_Driver", "MULTIPLAYER_2B_MENTOR");
            ArenaEntry.LogFunnelEvent("nuf", "vh_mp_tickets.png");
            ArenaEntry.SetScreenElementAlpha("HighlightArrow_TICKETS", ArenaUI, 1f);
            StoryUI.OnContinuClicked += new Action(Crashers_StoryOverlay_OnContinuClicked_2);
        }
        /// <summary>
        /// Starts the overlay load as a coroutine; the overlay's OnStoryLoaded subscription was
        /// made in OnEnable.
        /// </summary>
        public void Crashers_ArenaStateEntry_OnArenaOverviewIsReady() {
            MultiplayerIntro staticScriptingRef = this;
            Foundation.TaskManager.StartRoutine(staticScriptingRef.Crashers_ArenaStateEntry_OnArenaOverviewIsReady_Co(), "MultiplayerIntro.Crashers_ArenaStateEntry_OnArenaOverviewIsReady");
        }
        public void Crashers_StoryOverlay_OnContinuClicked_2() {
            StoryUI.OnContinuClicked -= new Action(Crashers_StoryOverlay_OnContinuClicked_2);
            ArenaEntry.SetScreenElementAlpha("HighlightArrow_TICKETS", ArenaUI, 0f);
            StoryUI.ShowCharacterLeft("Char_Cleaver", "Cleaver_Driver", "MULTIPLAYER_2C_MENTOR");
            ArenaEntry.LogFunnelEvent("nuf", "vh_mp_bonus.png");
            ArenaEntry.SetScreenElementAlpha("HighlightArrow_CRATE", ArenaUI, 1f);
            StoryUI.OnContinuClicked += new Action(Crashers_StoryOverlay_OnContinuClicked_3);
        }
        /// <summary>
        /// Last step: it records ArenaIntroDone, resets the canvas lock taken when the story
        /// loaded, hides the overlay and leaves the crash button highlighted after the tree
        /// finishes.
        /// </summary>
        public void Crashers_StoryOverlay_OnContinuClicked_3() {
            StoryUI.OnContinuClicked -= new Action(Crashers_StoryOverlay_OnContinuClicked_3);
            ArenaEntry.SetScreenElementAlpha("HighlightArrow_CRATE", ArenaUI, 0f);
            ArenaEntry.SetPersistentUnlock(Crashers.UnlockId.ArenaIntroDone, UnlockState.UnlockedNew);
            ArenaEntry.ResetCanvasElement(ArenaCanvas);
            StoryUI.HideStoryOverlay();
            ArenaEntry.HighlightScreenElement("CrashButton", ArenaUI);
            ArenaEntry.TreeFinished();
        }
        /// <summary>
        /// Caches the overlay and locks the arena screen; ArenaCanvas must be set here because the
        /// final step resets it.
        /// </summary>
        public void Crashers_TutorialStateEntry_OnStoryLoaded() {
            Crashers.StoryOverlay tmp_generatedCILVar4 = ArenaEntry.StoryOverlay;
            StoryUI = tmp_generatedCILVar4;
            Crashers.CanvasGroupData tmp_generatedCILVar6 = ArenaEntry.LockScreen(ArenaUI);
            ArenaCanvas = tmp_generatedCILVar6;
            ArenaEntry.DisableTopBar();
            StoryUI.ShowCharacterLeft("Char_Cleaver", "Cleaver_Driver", "Multiplayer_1_Mentor");
            ArenaEntry.LogFunnelEvent("nuf", "vh_welcome_arena.png");
            StoryUI.OnContinuClicked += new Action(Crashers_StoryOverlay_OnContinuClicked);
        }
        public void OnEnable() {
            ArenaEntry.OnArenaTutorialIsReady += new Action<Crashers.UI_Arena>(Crashers_ArenaStateEntry_OnArenaTutorialIsReady);
            ArenaEntry.OnStoryLoaded += new Action(Crashers_TutorialStateEntry_OnStoryLoaded);
        }
        public void OnDisable() {
            ArenaEntry.OnArenaTutorialIsReady -= new Action<Crashers.UI_Arena>(Crashers_ArenaStateEntry_OnArenaTutorialIsReady);
            ArenaEntry.OnStoryLoaded -= new Action(Crashers_TutorialStateEntry_OnStoryLoaded);
        }
        /// <summary>
        /// Unsubscribes so the overview event starts the story load only once, then yields until
        /// Co_LoadStoryOverlay completes.
        /// </summary>
        private IEnumerator Crashers_ArenaStateEntry_OnArenaOverviewIsReady_Co() {
            {
                ArenaEntry.OnArenaOverviewIsReady -= new Action(Crashers_ArenaStateEntry_OnArenaOverviewIsReady);
                YieldInstruction tmp_generatedCILVar1 = Foundation.TaskManager.StartRoutine(ArenaEntry.Co_LoadStoryOverlay(), "Crashers.TutorialStateEntry.Co_LoadStoryOverlay");
                yield return tmp_generatedCILVar1;
            }
        }
        
        public System.Collections.Generic.Stack<System.Int32> RuntimeStack = new System.Collections.Generic.Stack<System.Int32>();
    }
}
