/*
 * Walks the player through a scripted powerup shop intro. It shows three mentor story pages, makes
 * the player buy a turbo and press continue, then guides them back through the top bar. After
 * SubscribeEvents, the shop-ready coroutine claims the tutorial, stores the shop and top bar UI
 * and loads the story overlay. Each later step is a one-shot handler that removes itself and
 * subscribes the next one. That lets the same OnContinuClicked event drive different steps in a
 * fixed order. ShopCanvas and BuyTurboBTN hold the canvas states that are restored before
 * TreeFinished.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Raltebex.Generated {
    public class PowerupShopIntro : CILRuntimeBase {
        [System.Runtime.CompilerServices.SpecialName]
        public System.Collections.Generic.Stack<int> ExecutionStack;

        public Crashers.ShopStateEntry ShopEntry;

        /// <summary>
        /// Set only when SetTutorialRunning succeeds. Every later step reads or changes elements on
        /// this screen.
        /// </summary>
        Crashers.UI_Shop ShopUI;

        Crashers.CanvasGroupData ShopCanvas;


        Crashers.StoryOverlay StoryUI;

        public Crashers.UI_Topbar TopbarUI;

        public Crashers.CanvasGroupData TopbarCanvas;

        public Happy.UI.HappyButton HappyBackBTN;

        public Happy.UI.HappyButton ContinueButton;

        /// <summary>
        /// Canvas data returned when the turbo buy button is unlocked. It is reset in the final
        /// step together with ShopCanvas.
        /// </summary>
        public Crashers.CanvasGroupData BuyTurboBTN;

        public void Crashers_ShopStateEntry_OnShopTutorialIsReady(Crashers.UI_Shop obj) {
            PowerupShopIntro self = this;
            // Handing off to a coroutine lets the handler wait for the story overlay to load.
            Foundation.TaskManager.StartRoutine(self.Crashers_ShopStateEntry_OnShopTutorialIsReady_Co(obj), "PowerupShopIntro.Crashers_ShopStateEntry_OnShopTutorialIsReady");
        }

        public void Crashers_StoryOverlay_OnContinuClicked() {
            // Removing this handler before adding _1 means the next continue click moves on to the
            // next page instead of replaying this one.
            this.StoryUI.OnContinuClicked -= new System.Action(this.Crashers_StoryOverlay_OnContinuClicked);
            this.ShopEntry.LogFunnelEvent("nuf", "vh_pupshop_intro.png");
            this.StoryUI.ShowCharacterLeft("Char_Cleaver", "Cleaver_Driver", "PUPSHOP_04_MENTOR");
            this.StoryUI.OnContinuClicked += new System.Action(this.Crashers_StoryOverlay_OnContinuClicked_1);
        }

        public void Crashers_StoryOverlay_OnContinuClicked_1() {
            this.StoryUI.OnContinuClicked -= new System.Action(this.Crashers_StoryOverlay_OnContinuClicked_1);
            this.StoryUI.HideStoryOverlay();
            // Only the turbo buy button is unlocked on the otherwise locked shop screen, so the
            // purchase is the only way forward.
            Crashers.CanvasGroupData lockTurbo = this.ShopEntry.UnlockScreenElement("BUY_TURBO_BTN", this.ShopUI);
            this.BuyTurboBTN = lockTurbo;
            // Alpha 1 shows the turbo arrow. The purchase step sets it back to 0.
            this.ShopEntry.SetScreenElementAlpha("ARROW_TURBO", this.ShopUI, (float)(1));
            this.ShopUI.OnPowerupPurchased += new System.Action(this.Crashers_UI_Shop_OnPowerupPurchased);
        }

        public void Crashers_UI_Shop_OnPowerupPurchased() {
            this.ShopUI.OnPowerupPurchased -= new System.Action(this.Crashers_UI_Shop_OnPowerupPurchased);
            // Both unlocks are written together, so finishing this intro also starts the powerup
            // bank intro.
            this.ShopEntry.SetPersistentUnlock(Crashers.UnlockId.PowerupShopIntroDone, UnlockState.UnlockedNew);
            this.ShopEntry.SetPersistentUnlock(Crashers.UnlockId.PowerupBankIntroStarted, UnlockState.UnlockedNew);
            this.ShopEntry.LogFunnelEvent("nuf", "vh_pupshop_purchasedpup.png");
            this.ShopEntry.SetScreenElementAlpha("ARROW_TURBO", this.ShopUI, (float)(0));
            this.ShopEntry.SetScreenElementAlpha("ARROW_PUPBANK", this.ShopUI, (float)(1));
            // The bank button is disabled while its arrow is shown, which leaves continue as the
            // next action.
            this.ShopEntry.DisableButton("PUPBANK_BUTTON", this.ShopUI);
            Happy.UI.HappyButton nextButton = this.ShopEntry.GetButtonById("CONTINUE_BUTTON", this.ShopUI);
            this.ContinueButton = nextButton;
            // The continue button is looked up only now, after a purchase, so pressing it earlier
            // does nothing for this tutorial.
            this.ContinueButton.OnButtonClicked += new System.Action(this.Happy_UI_HappyButton_OnButtonClicked);
        }

        public void Crashers_StoryOverlay_OnContinuClicked_2() {
            this.StoryUI.OnContinuClicked -= new System.Action(this.Crashers_StoryOverlay_OnContinuClicked_2);
            // The top bar stays locked so that only the state set next applies.
            this.StoryUI.HideStoryOverlayWithoutUnlockingTopbar();
            this.ShopEntry.SetScreenElementAlpha("HighlightArrow_BACK", this.TopbarUI, (float)(1));
            // Of the five top bar flags, only the first is true.
            this.ShopEntry.SetTopBarState(true, false, false, false, false);
            // HappyBackBTN was looked up in the story-loaded step, which ran before DisableTopBar.
            this.HappyBackBTN.OnButtonClicked += new System.Action(this.Happy_UI_HappyButton_OnButtonClicked_1);
        }

        public void Happy_UI_HappyButton_OnButtonClicked() {
            this.ContinueButton.OnButtonClicked -= new System.Action(this.Happy_UI_HappyButton_OnButtonClicked);
            this.ShopEntry.LogFunnelEvent("nuf", "vh_pupshop_continue.png");
            this.ShopEntry.SetScreenElementAlpha("ARROW_PUPBANK", this.ShopUI, (float)(0));
            this.StoryUI.ShowCharacterLeft("Char_Cleaver", "Cleaver_Driver", "PUPSHOP_05_MENTOR");
            this.StoryUI.OnContinuClicked += new System.Action(this.Crashers_StoryOverlay_OnContinuClicked_2);
        }

        public void Happy_UI_HappyButton_OnButtonClicked_1() {
            this.HappyBackBTN.OnButtonClicked -= new System.Action(this.Happy_UI_HappyButton_OnButtonClicked_1);
            this.ShopEntry.LogFunnelEvent("nuf", "vh_pupshop_pressed_continue.png");
            this.ShopEntry.SetScreenElementAlpha("HighlightArrow_BACK", this.TopbarUI, (float)(0));
            // Both canvas elements changed during the intro are restored before the tree is
            // finished.
            this.ShopEntry.ResetCanvasElement(this.ShopCanvas);
            this.ShopEntry.ResetCanvasElement(this.BuyTurboBTN);
            this.ShopEntry.TreeFinished();
        }

        public void Crashers_TutorialStateEntry_OnStoryLoaded() {
            Crashers.StoryOverlay story = this.ShopEntry.StoryOverlay;
            this.StoryUI = story;
            this.ShopEntry.SetPersistentUnlock(Crashers.UnlockId.PowerupShopIntroStarted, UnlockState.UnlockedNew);
            // This depends on TopbarUI, which the shop-ready coroutine sets before it loads the
            // overlay. The button is looked up before DisableTopBar runs.
            Happy.UI.HappyButton buttonBack = this.ShopEntry.GetButtonById("Back_BTN", this.TopbarUI);
            this.HappyBackBTN = buttonBack;
            this.ShopEntry.DisableTopBar();
            // The overlay is hidden before the screen is locked, then shown again with the first
            // mentor page.
            this.StoryUI.HideStoryOverlay();
            Crashers.CanvasGroupData canvasShop = this.ShopEntry.LockScreen(this.ShopUI);
            this.ShopCanvas = canvasShop;
            this.StoryUI.ShowCharacterLeft("Char_Cleaver", "Cleaver_Driver", "PUPSHOP_03_MENTOR");
            this.StoryUI.OnContinuClicked += new System.Action(this.Crashers_StoryOverlay_OnContinuClicked);
        }

        public void SubscribeEvents() {
            this.ShopEntry.OnShopTutorialIsReady += new System.Action<Crashers.UI_Shop>(this.Crashers_ShopStateEntry_OnShopTutorialIsReady);
            this.ShopEntry.OnStoryLoaded += new System.Action(this.Crashers_TutorialStateEntry_OnStoryLoaded);
        }

        public void UnsubscribeEvents() {
            this.ShopEntry.OnShopTutorialIsReady -= new System.Action<Crashers.UI_Shop>(this.Crashers_ShopStateEntry_OnShopTutorialIsReady);
            this.ShopEntry.OnStoryLoaded -= new System.Action(this.Crashers_TutorialStateEntry_OnStoryLoaded);
        }

        IEnumerator Crashers_ShopStateEntry_OnShopTutorialIsReady_Co(Crashers.UI_Shop obj) {
            this.ShopEntry.OnShopTutorialIsReady -= new System.Action<Crashers.UI_Shop>(this.Crashers_ShopStateEntry_OnShopTutorialIsReady);
            string tutorialIdString = this.ShopEntry.name;
            // When SetTutorialRunning returns false, no UI is stored and the tree finishes
            // immediately.
            bool isRunning = this.ShopEntry.SetTutorialRunning(tutorialIdString);
            if (isRunning) {
                this.ShopUI = obj;
                Crashers.UI_Topbar topbar = this.ShopEntry.ActiveTopbarUI;
                this.TopbarUI = topbar;
                UnityEngine.YieldInstruction instruction = Foundation.TaskManager.StartRoutine(this.ShopEntry.Co_LoadStoryOverlay(), "Crashers.TutorialStateEntry.Co_LoadStoryOverlay");
                yield return instruction;
                // yield break skips TreeFinished. The tree instead ends from the back-button step.
                yield break;
            }
            this.ShopEntry.TreeFinished();
        }

        public PowerupShopIntro() {
            this.ExecutionStack = new System.Collections.Generic.Stack<int>();
        }
    }
}
