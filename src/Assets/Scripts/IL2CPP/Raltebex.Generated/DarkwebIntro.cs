/*
 * Drives two scripted tutorials on the dark web screens, each built as a chain of one-shot event
 * handlers. RegisterTutorialEvents subscribes to the state entry's ready and story-loaded events.
 * The ready handler starts a coroutine that stores the UI and loads the story overlay. The
 * story-loaded handler locks the screen and shows the first mentor line. From then on, each
 * handler detaches itself before attaching the next one to a Continue click, button click, scroll
 * drag, purchase or crafting event, so each step runs at most once and only in its set order.
 * DarkwebIntro ends in TreeFinished after the back button is pressed, and DarkwebResultsIntro ends
 * after its Continue button is pressed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Selrania;
using Crashers;
using Crashers.UI.DarkWeb;
using Happy.UI;
using Foundation;
using UnityEngine;
using UnityEngine.UI;


namespace Raltebex.Generated
{
    //------------------------------------------------------------------------------
    //
    // Generated for: DarkwebIntro
    //
    //------------------------------------------------------------------------------
    public class DarkwebIntro : CILRuntimeBase
    {
        /// <summary>
        /// Only the final back-button handler uses this stack: it pushes a 0 and then drains the
        /// zeros it finds.
        /// </summary>
        public System.Collections.Generic.Stack<Int32> branchStack;
        /// <summary>
        /// Every step calls into this entry, and RegisterTutorialEvents dereferences it, so it has
        /// to be assigned before that call.
        /// </summary>
        public DarkWebStateEntry DarkWebState;
        /// <summary>
        /// Set from the ready event's argument in the coroutine, and only when the tutorial was
        /// allowed to start.
        /// </summary>
        UI_DarkWeb UI_DarkWeb;
        /// <summary>
        /// Assigned in the story-loaded handler, so no Continue step can run before the overlay has
        /// loaded.
        /// </summary>
        public StoryOverlay StoryUI;
        public CanvasGroupData CanvasGroup;
        public UI_Topbar TopbarUI;
        /// <summary>
        /// Holds the top bar's Back_BTN, which is looked up only at the last Continue step.
        /// </summary>
        public HappyButton HappyButton;
        public HappyButton ShadyBayButton;
        public HappyButton UpgradeMaterialButton;
        /// <summary>
        /// Taken from the crafting-popup-opened event and later used by the confirm, success and
        /// close steps.
        /// </summary>
        public UIPopupTradeMaterialDialog UI_Crafting;
        public HappyButton ConfirmCraftingButton;
        public CanvasGroupData CraftingCanvas;
        /// <summary>
        /// Fetched in the second Continue step so its drag event can move the tutorial forward.
        /// </summary>
        public HappyScrollbar HappyScrollbar;
        public PowerUpsBro PowerUpsBro;
        public SelloutBiz SelloutBiz;
        public CanvasGroupData TopbarCanvas;
        public HappyButton OverviewButton;
        public HappyButton PowerUpsBroButton;
        public HappyButton SelloutBizButton;
        public CanvasGroupData BackButtonCanvas;

        /// <summary>
        /// Hands the work to a coroutine so that the story overlay can load over several frames
        /// before the first step.
        /// </summary>
        public void Crashers_DarkWebStateEntry_OnDarkWebTutorialIsReady(UI_DarkWeb obj)
        {
            Foundation.TaskManager.StartRoutine(Crashers_DarkWebStateEntry_OnDarkWebTutorialIsReady_Co(obj), "DarkwebIntro.Crashers_DarkWebStateEntry_OnDarkWebTutorialIsReady");
        }

        /// <summary>
        /// First Continue step, reached from the welcome line. It frees the PowerUpsBro highlight,
        /// switches to the Powerups page and queues the next mentor line.
        /// </summary>
        public void Crashers_StoryOverlay_OnContinuClicked()
        {
            StoryUI.OnContinuClicked -= Crashers_StoryOverlay_OnContinuClicked;
            var highlight_CanvasGroupData = DarkWebState.UnlockScreenElement("BTN_PowerUpsBro_Highlight", UI_DarkWeb);
            UI_DarkWeb.ShowPage(DarkWebPages.Powerups);
            StoryUI.ShowCharacterLeft("Char_Cleaver", "Cleaver_Driver", "Darknet_4_Mentor");
            DarkWebState.LogFunnelEvent("nuf", "vl_blabla_powerups.png");
            StoryUI.OnContinuClicked += Crashers_StoryOverlay_OnContinuClicked_1;
        }

        /// <summary>
        /// Ends the dialogue and hands control to the player. It enables and highlights the
        /// PowerUpsBro button, shows the scrollbar arrow and unlocks the scrollbar. The next step
        /// starts only when the player begins dragging the scrollbar, not on a Continue click.
        /// </summary>
        public void Crashers_StoryOverlay_OnContinuClicked_1()
        {
            StoryUI.OnContinuClicked -= Crashers_StoryOverlay_OnContinuClicked_1;
            var graphic = DarkWebState.GetScreenElementById("BTN_PowerUpsBro_Highlight", UI_DarkWeb);
            var highlight_BTN_PowerUpsBro_Highlight = DarkWebState.LockScreenElement(graphic);
            DarkWebState.EnableButton("BTN_PowerUpsBro", UI_DarkWeb);
            DarkWebState.HighlightScreenElement("BTN_PowerUpsBro", UI_DarkWeb);
            DarkWebState.SetScreenElementAlpha("HighlightArrow_SCROLLBAR", UI_DarkWeb, 1f);
            var scrollbar = DarkWebState.GetScrollbarById("ScrollBar", UI_DarkWeb);
            HappyScrollbar = scrollbar;
            var ScrollBar = DarkWebState.UnlockScreenElement("ScrollBar", UI_DarkWeb);
            var ScrollBar_HIGHLIGHT = DarkWebState.UnlockScreenElement("ScrollBar_HIGHLIGHT", UI_DarkWeb);
            DarkWebState.LogFunnelEvent("nuf", "darkweb_scrolldown_pw.png");
            StoryUI.HideStoryOverlayWithoutUnlockingTopbar();
            HappyScrollbar.OnScrollBeginDrag += Happy_UI_HappyScrollbar_OnScrollBeginDrag;
        }

        /// <summary>
        /// Hides the overlay so the player can take the free sponsor. The tutorial resumes only
        /// when SelloutBiz reports a sponsor purchase.
        /// </summary>
        public void Crashers_StoryOverlay_OnContinuClicked_2()
        {
            StoryUI.OnContinuClicked -= Crashers_StoryOverlay_OnContinuClicked_2;
            StoryUI.HideStoryOverlayWithoutUnlockingTopbar();
            DarkWebState.LogFunnelEvent("nuf", "tap_free_sponsor.png");
            SelloutBiz.OnSponsorPurchased += Crashers_UI_DarkWeb_SelloutBiz_OnSponsorPurchased;
        }

        public void Crashers_StoryOverlay_OnContinuClicked_3()
        {
            StoryUI.OnContinuClicked -= Crashers_StoryOverlay_OnContinuClicked_3;
            UI_DarkWeb.ShowPage(DarkWebPages.Overview);
            DarkWebState.DisableButton("BTN_SelloutBiz", UI_DarkWeb);
            var graphic = DarkWebState.GetScreenElementById("BTN_ShadyBay_Highlight", UI_DarkWeb);
            var highlight_BTN_ShadyBay_Highlight = DarkWebState.LockScreenElement(graphic);
            StoryUI.ShowCharacterLeft("Char_Cleaver", "Cleaver_Driver", "Darknet_7_Mentor");
            DarkWebState.LogFunnelEvent("nuf", "vh_go_shadybay.png");
            StoryUI.OnContinuClicked += Crashers_StoryOverlay_OnContinuClicked_4;
        }

        /// <summary>
        /// Last step of DarkwebIntro, run when the top bar's back button is pressed. It marks the
        /// tree as finished before it asks for timed offers.
        /// </summary>
        public void Happy_UI_HappyButton_OnButtonClicked()
        {
            HappyButton.OnButtonClicked -= Happy_UI_HappyButton_OnButtonClicked;
            branchStack.Push(0);
            DarkWebState.UnHighlightScreenElement("Back_BTN", TopbarUI);
            DarkWebState.TreeFinished();
            // With the stack empty beforehand, this pops the 0 pushed above, calls GetTimedOffers
            // once, and then stops because the stack is empty.
            while (branchStack.Count != 0 && branchStack.Pop() == 0)
            {
                DarkWebState.GetTimedOffers();
            }
        }

        /// <summary>
        /// Hides the overlay and points the arrow at ShadyBay. The flow waits for that button to be
        /// clicked.
        /// </summary>
        public void Crashers_StoryOverlay_OnContinuClicked_4()
        {
            StoryUI.OnContinuClicked -= Crashers_StoryOverlay_OnContinuClicked_4;
            StoryUI.HideStoryOverlayWithoutUnlockingTopbar();
            var Highlight_BTN_ShadyBay_Highlight = DarkWebState.UnlockScreenElement("BTN_ShadyBay_Highlight", UI_DarkWeb);
            DarkWebState.SetScreenElementAlpha("HighlightArrow_SHADY", UI_DarkWeb, 1f);
            DarkWebState.LogFunnelEvent("nuf", "tap_shadybay.png");
            DarkWebState.UnlockButton(ShadyBayButton);
            ShadyBayButton.OnButtonClicked += Happy_UI_HappyButton_OnButtonClicked_1;
        }

        /// <summary>
        /// Shows a second mentor line before the material button is revealed.
        /// </summary>
        public void Crashers_StoryOverlay_OnContinuClicked_5()
        {
            StoryUI.OnContinuClicked -= Crashers_StoryOverlay_OnContinuClicked_5;
            StoryUI.ShowCharacterLeft("Char_Cleaver", "Cleaver_Driver", "Darknet_9B_Mentor");
            StoryUI.OnContinuClicked += Crashers_StoryOverlay_OnContinuClicked_13;
        }

        /// <summary>
        /// Runs on the ShadyBay click. It hides the arrow and locks the highlight again so the
        /// mentor line can be read, then waits for Continue.
        /// </summary>
        public void Happy_UI_HappyButton_OnButtonClicked_1()
        {
            ShadyBayButton.OnButtonClicked -= Happy_UI_HappyButton_OnButtonClicked_1;
            DarkWebState.EnableButton("BTN_ShadyBay", UI_DarkWeb);
            DarkWebState.HighlightScreenElement("BTN_ShadyBay", UI_DarkWeb);
            DarkWebState.SetScreenElementAlpha("HighlightArrow_SHADY", UI_DarkWeb, 0f);
            var graphic = DarkWebState.GetScreenElementById("BTN_ShadyBay_Highlight", UI_DarkWeb);
            var highlight_BTN_ShadyBay_Highlight = DarkWebState.LockScreenElement(graphic);
            StoryUI.ShowCharacterLeft("Char_Cleaver", "Cleaver_Driver", "Darknet_9_Mentor");
            DarkWebState.LogFunnelEvent("nuf", "vh_convert_mat.png");
            StoryUI.OnContinuClicked += Crashers_StoryOverlay_OnContinuClicked_5;
        }

        /// <summary>
        /// Runs on the material button click. It hides the arrow and then waits for the crafting
        /// popup to open, because the next steps act on that popup's elements.
        /// </summary>
        public void Happy_UI_HappyButton_OnButtonClicked_2()
        {
            UpgradeMaterialButton.OnButtonClicked -= Happy_UI_HappyButton_OnButtonClicked_2;
            DarkWebState.SetScreenElementAlpha("HighlightArrow_MATERIAL", UI_DarkWeb, 0f);
            DarkWebState.OnCraftingPopupOpened += Crashers_DarkWebStateEntry_OnCraftingPopupOpened;
        }

        /// <summary>
        /// Frees the popup's confirm button and its highlight and shows the confirm arrow. The flow
        /// then waits for crafting to succeed.
        /// </summary>
        public void Crashers_StoryOverlay_OnContinuClicked_6()
        {
            StoryUI.OnContinuClicked -= Crashers_StoryOverlay_OnContinuClicked_6;
            StoryUI.HideStoryOverlayWithoutUnlockingTopbar();
            var Highlight_BTN_Crafting_Confirm_Highlight = DarkWebState.UnlockScreenElement("BTN_Crafting_Confirm_Highlight", UI_Crafting);
            DarkWebState.SetScreenElementAlpha("HighlightArrow_CONFIRM", UI_Crafting, 1f);
            var BTN_Crafting_Confirm = DarkWebState.UnlockScreenElement("BTN_Crafting_Confirm", UI_Crafting);
            DarkWebState.LogFunnelEvent("nuf", "tap_confirm_sb.png");
            UI_Crafting.OnCraftingSuccess += Crashers_UIPopupTradeMaterialDialog_OnCraftingSuccess;
        }

        public void Crashers_DarkWebStateEntry_OnCraftingPopupOpened(UIPopupTradeMaterialDialog obj)
        {
            DarkWebState.OnCraftingPopupOpened -= Crashers_DarkWebStateEntry_OnCraftingPopupOpened;
            UI_Crafting = obj;
            var graphic = DarkWebState.GetScreenElementById("BTN_ShadyBay_Material", UI_DarkWeb);
            var lock_BTN_ShadyBay_Material = DarkWebState.LockScreenElement(graphic);
            var graphic_1 = DarkWebState.GetScreenElementById("BTN_ShadyBay_Material_Highlight", UI_DarkWeb);
            var lock_BTN_ShadyBay_Material_Highlight = DarkWebState.LockScreenElement(graphic_1);
            CraftingCanvas = DarkWebState.LockScreen(UI_Crafting);
            StoryUI.ShowCharacterLeft("Char_Cleaver", "Cleaver_Driver", "Darknet_11_Mentor");
            DarkWebState.LogFunnelEvent("nuf", "vh_combine_nuts.png");
            StoryUI.OnContinuClicked += Crashers_StoryOverlay_OnContinuClicked_6;
        }

        /// <summary>
        /// Only detaches itself and makes no other change.
        /// </summary>
        public void Happy_UI_HappyButton_OnButtonClicked_3()
        {
            ConfirmCraftingButton.OnButtonClicked -= Happy_UI_HappyButton_OnButtonClicked_3;
        }

        /// <summary>
        /// Runs once crafting succeeds. It hides the confirm arrow and locks the confirm button and
        /// its highlight so the popup cannot be confirmed again during the dialogue.
        /// </summary>
        public void Crashers_UIPopupTradeMaterialDialog_OnCraftingSuccess()
        {
            UI_Crafting.OnCraftingSuccess -= Crashers_UIPopupTradeMaterialDialog_OnCraftingSuccess;
            DarkWebState.SetScreenElementAlpha("HighlightArrow_CONFIRM", UI_Crafting, 0f);
            var graphic = DarkWebState.GetScreenElementById("BTN_Crafting_Confirm", UI_Crafting);
            var lock_BTN_Crafting_Confirm = DarkWebState.LockScreenElement(graphic);
            var graphic_1 = DarkWebState.GetScreenElementById("BTN_Crafting_Confirm_Highlight", UI_Crafting);
            var lock_BTN_Crafting_Confirm_Highlight = DarkWebState.LockScreenElement(graphic_1);
            StoryUI.ShowCharacterLeft("Char_Cleaver", "Cleaver_Driver", "Darknet_13_Mentor");
            DarkWebState.LogFunnelEvent("nuf", "vh_wow_nuts.png");
            StoryUI.OnContinuClicked += Crashers_StoryOverlay_OnContinuClicked_7;
        }

        /// <summary>
        /// Uses a coroutine because closing the popup needs a short wait before the main screen is
        /// locked again.
        /// </summary>
        public void Crashers_StoryOverlay_OnContinuClicked_7()
        {
            Foundation.TaskManager.StartRoutine(Crashers_StoryOverlay_OnContinuClicked_7_Co(), "DarkwebIntro.Crashers_StoryOverlay_OnContinuClicked_7");
        }

        /// <summary>
        /// Both this step and step 12 lead into step 9, the return to the hideout.
        /// </summary>
        public void Crashers_StoryOverlay_OnContinuClicked_8()
        {
            StoryUI.OnContinuClicked -= Crashers_StoryOverlay_OnContinuClicked_8;
            StoryUI.ShowCharacterLeft("Char_Cleaver", "Cleaver_Driver", "Darknet_15_Mentor");
            DarkWebState.LogFunnelEvent("nuf", "vh_go_again_hideout.png");
            StoryUI.OnContinuClicked += Crashers_StoryOverlay_OnContinuClicked_9;
        }

        /// <summary>
        /// Hides the overlay, sets the top bar state and highlights Back_BTN. If that button is not
        /// a valid object, no click handler is attached and the tutorial stops here without
        /// TreeFinished.
        /// </summary>
        public void Crashers_StoryOverlay_OnContinuClicked_9()
        {
            StoryUI.OnContinuClicked -= Crashers_StoryOverlay_OnContinuClicked_9;
            StoryUI.HideStoryOverlayWithoutUnlockingTopbar();
            DarkWebState.SetTopBarState(true, false, false, false, false);
            DarkWebState.HighlightScreenElement("Back_BTN", TopbarUI);
            var button = DarkWebState.GetButtonById("Back_BTN", TopbarUI);
            HappyButton = button;
            if (Selrania.Utils.IsObjectValid(HappyButton))
            {
                DarkWebState.UnlockButton(HappyButton);
                HappyButton.OnButtonClicked += Happy_UI_HappyButton_OnButtonClicked;
            }

        }

        /// <summary>
        /// Runs on the first scrollbar drag. It removes the scrollbar highlight and arrow, then
        /// waits for a power-up purchase.
        /// </summary>
        public void Happy_UI_HappyScrollbar_OnScrollBeginDrag()
        {
            HappyScrollbar.OnScrollBeginDrag -= Happy_UI_HappyScrollbar_OnScrollBeginDrag;
            var graphic = DarkWebState.GetScreenElementById("ScrollBar_HIGHLIGHT", UI_DarkWeb);
            DarkWebState.DisableCanvasObject(graphic);
            DarkWebState.SetScreenElementAlpha("HighlightArrow_SCROLLBAR", UI_DarkWeb, 0f);
            StoryUI.HideStoryOverlayWithoutUnlockingTopbar();
            DarkWebState.LogFunnelEvent("nuf", "tap_free_pup.png");
            PowerUpsBro.OnPowerupPurchased += Crashers_UI_DarkWeb_PowerUpsBro_OnPowerupPurchased;
        }

        public void Crashers_UI_DarkWeb_PowerUpsBro_OnPowerupPurchased()
        {
            PowerUpsBro.OnPowerupPurchased -= Crashers_UI_DarkWeb_PowerUpsBro_OnPowerupPurchased;
            StoryUI.ShowCharacterLeft("Char_Cleaver", "Cleaver_Driver", "DARKNET_16_MENTOR");
            DarkWebState.LogFunnelEvent("nuf", "vh_wow_pu.png");
            StoryUI.OnContinuClicked += Crashers_StoryOverlay_OnContinuClicked_10;
        }

        public void Crashers_StoryOverlay_OnContinuClicked_10()
        {
            StoryUI.OnContinuClicked -= Crashers_StoryOverlay_OnContinuClicked_10;
            StoryUI.ShowCharacterLeft("Char_Cleaver", "Cleaver_Driver", "DARKNET_17_MENTOR");
            DarkWebState.LogFunnelEvent("nuf", "vh_comeback.png");
            StoryUI.OnContinuClicked += Crashers_StoryOverlay_OnContinuClicked_11;
        }

        public void Crashers_StoryOverlay_OnContinuClicked_11()
        {
            StoryUI.OnContinuClicked -= Crashers_StoryOverlay_OnContinuClicked_11;
            DarkWebState.DisableButton("BTN_PowerUpsBro", UI_DarkWeb);
            DarkWebState.EnableButton("BTN_SelloutBiz", UI_DarkWeb);
            DarkWebState.HighlightScreenElement("BTN_SelloutBiz", UI_DarkWeb);
            UI_DarkWeb.ShowPage(DarkWebPages.Sponsors);
            DarkWebState.LogFunnelEvent("nuf", "vh_sellout.png");
            StoryUI.ShowCharacterLeft("Char_Cleaver", "Cleaver_Driver", "Darknet_5_Mentor");
            StoryUI.OnContinuClicked += Crashers_StoryOverlay_OnContinuClicked_2;
        }

        public void Crashers_UI_DarkWeb_SelloutBiz_OnSponsorPurchased()
        {
            SelloutBiz.OnSponsorPurchased -= Crashers_UI_DarkWeb_SelloutBiz_OnSponsorPurchased;
            StoryUI.ShowCharacterLeft("Char_Cleaver", "Cleaver_Driver", "DARKNET_18_MENTOR");
            DarkWebState.LogFunnelEvent("nuf", "vh_free_sponsor.png");
            StoryUI.OnContinuClicked += Crashers_StoryOverlay_OnContinuClicked_12;
        }

        /// <summary>
        /// Disables SelloutBiz, stores DarkwebIntroDone as a persistent unlock, and then joins the
        /// same closing line and step 9 that step 8 uses.
        /// </summary>
        public void Crashers_StoryOverlay_OnContinuClicked_12()
        {
            StoryUI.OnContinuClicked -= Crashers_StoryOverlay_OnContinuClicked_12;
            DarkWebState.DisableButton("BTN_SelloutBiz", UI_DarkWeb);
            Selrania.Utils.Forward();
            Selrania.Utils.Forward();
            DarkWebState.SetPersistentUnlock(UnlockId.DarkwebIntroDone, UnlockState.UnlockedNew);
            StoryUI.ShowCharacterLeft("Char_Cleaver", "Cleaver_Driver", "Darknet_15_Mentor");
            DarkWebState.LogFunnelEvent("nuf", "vh_go_again_hideout.png");
            StoryUI.OnContinuClicked += Crashers_StoryOverlay_OnContinuClicked_9;
        }

        /// <summary>
        /// Hides the overlay, re-enables ShadyBay, and unlocks the material button and its
        /// highlight with the arrow shown.
        /// </summary>
        public void Crashers_StoryOverlay_OnContinuClicked_13()
        {
            StoryUI.OnContinuClicked -= Crashers_StoryOverlay_OnContinuClicked_13;
            StoryUI.HideStoryOverlayWithoutUnlockingTopbar();
            DarkWebState.EnableButton("BTN_ShadyBay", UI_DarkWeb);
            DarkWebState.HighlightScreenElement("BTN_ShadyBay", UI_DarkWeb);
            var Highlight_BTN_ShadyBay_Highlight = DarkWebState.UnlockScreenElement("BTN_ShadyBay_Material_Highlight", UI_DarkWeb);
            DarkWebState.SetScreenElementAlpha("HighlightArrow_MATERIAL", UI_DarkWeb, 1f);
            var BTN_ShadyBay_Material = DarkWebState.UnlockScreenElement("BTN_ShadyBay_Material", UI_DarkWeb);
            var button = DarkWebState.GetButtonById("BTN_ShadyBay_Material", UI_DarkWeb);
            UpgradeMaterialButton = button;
            // The click handler is attached only when the material button is found. Otherwise the
            // flow stops at this step.
            if (Selrania.Utils.IsObjectValid(UpgradeMaterialButton))
            {
                DarkWebState.LogFunnelEvent("nuf", "tap_oiled_nuts.png");
                UpgradeMaterialButton.OnButtonClicked += Happy_UI_HappyButton_OnButtonClicked_2;
            }

        }

        /// <summary>
        /// Entry point once the overlay has loaded. It hides the overlay, locks the dark web
        /// screen, disables the top bar and shows the Overview page.
        /// </summary>
        public void Crashers_TutorialStateEntry_OnStoryLoaded()
        {
            var storyUI = DarkWebState.StoryOverlay;
            StoryUI = storyUI;
            storyUI = DarkWebState.StoryOverlay;
            storyUI.HideStoryOverlay();
            var canvas = DarkWebState.LockScreen(UI_DarkWeb);
            CanvasGroup = canvas;
            DarkWebState.DisableTopBar();
            UI_DarkWeb.ShowPage(DarkWebPages.Overview);
            var button = DarkWebState.GetButtonById("BTN_FrontPage", UI_DarkWeb);
            OverviewButton = button;
            // The Overview, PowerUpsBro and SelloutBiz buttons are looked up and locked in turn.
            // If any one of them is not a valid object, the welcome line is not shown and no
            // Continue handler is attached.
            if (Selrania.Utils.IsObjectValid(OverviewButton))
            {
                DarkWebState.LockButton(OverviewButton);
                var button_1 = DarkWebState.GetButtonById("BTN_PowerUpsBro", UI_DarkWeb);
                PowerUpsBroButton = button_1;
                if (Selrania.Utils.IsObjectValid(PowerUpsBroButton))
                {
                    DarkWebState.LockButton(PowerUpsBroButton);
                    var button_2 = DarkWebState.GetButtonById("BTN_SelloutBiz", UI_DarkWeb);
                    SelloutBizButton = button_2;
                    if (Selrania.Utils.IsObjectValid(SelloutBizButton))
                    {
                        DarkWebState.LockButton(SelloutBizButton);
                        StoryUI.ShowCharacterLeft("Char_Cleaver", "Cleaver_Driver", "Darknet_3_Mentor");
                        DarkWebState.LogFunnelEvent("nuf", "vh_welcome_dw.png");
                        StoryUI.OnContinuClicked += Crashers_StoryOverlay_OnContinuClicked;
                    }

                }

            }

        }

        /// <summary>
        /// Both events are needed. The ready event stores the UI and loads the overlay, and the
        /// loaded event starts the dialogue.
        /// </summary>
        public void RegisterTutorialEvents()
        {
            DarkWebState.OnDarkWebTutorialIsReady += Crashers_DarkWebStateEntry_OnDarkWebTutorialIsReady;
            DarkWebState.OnStoryLoaded += Crashers_TutorialStateEntry_OnStoryLoaded;
        }

        /// <summary>
        /// Detaches only the two entry handlers. Step handlers that are already attached stay in
        /// place.
        /// </summary>
        public void UnregisterTutorialEvents()
        {
            DarkWebState.OnDarkWebTutorialIsReady -= Crashers_DarkWebStateEntry_OnDarkWebTutorialIsReady;
            DarkWebState.OnStoryLoaded -= Crashers_TutorialStateEntry_OnStoryLoaded;
        }

        //----------------------------------------------------------------------------
        //
        // Coroutine Functions
        //
        //----------------------------------------------------------------------------
        IEnumerator Crashers_DarkWebStateEntry_OnDarkWebTutorialIsReady_Co(UI_DarkWeb obj)
        {
            // Detaches itself at once so a second ready event cannot start the tutorial again.
            DarkWebState.OnDarkWebTutorialIsReady -= Crashers_DarkWebStateEntry_OnDarkWebTutorialIsReady;
            var entry_name = DarkWebState.name;
            var entry_active = DarkWebState.SetTutorialRunning(entry_name);
            // When SetTutorialRunning refuses this entry's name, the tree is finished at once and
            // nothing is stored or loaded.
            if (entry_active)
            {
                TopbarUI = DarkWebState.ActiveTopbarUI;
                UI_DarkWeb = obj;
                var unlock_DarkwebStarted = DarkWebState.IsUnlocked(UnlockId.DarkwebStarted);
                if (!unlock_DarkwebStarted)
                {
                    // DarkwebStarted is set as a persistent unlock only the first time, and an
                    // existing state is left as it is.
                    DarkWebState.SetPersistentUnlock(UnlockId.DarkwebStarted, UnlockState.UnlockedNew);
                }

            }
            else
            {
                DarkWebState.TreeFinished();
                yield break;
            }

            var powerups = UI_DarkWeb.GetPowerUpsBroPage();
            PowerUpsBro = powerups;
            var sellout = UI_DarkWeb.GetSelloutBizPage();
            SelloutBiz = sellout;
            // Waits until the overlay has loaded. OnStoryLoaded then continues the flow, and that
            // handler needs the PowerUpsBro and SelloutBiz pages fetched above.
            var loadStoryOverlay_YI = Foundation.TaskManager.StartRoutine(DarkWebState.Co_LoadStoryOverlay(), "Crashers.TutorialStateEntry.Co_LoadStoryOverlay");
            yield return loadStoryOverlay_YI;
        }

        IEnumerator Crashers_StoryOverlay_OnContinuClicked_7_Co()
        {
            StoryUI.OnContinuClicked -= Crashers_StoryOverlay_OnContinuClicked_7;
            UI_Crafting.CloseCraftingPopup();
            {yield return new WaitForSeconds(0.2f);}
            var lockCanvas_yield = DarkWebState.LockScreen(UI_DarkWeb);
            CanvasGroup = lockCanvas_yield;
            StoryUI.ShowCharacterLeft("Char_Cleaver", "Cleaver_Driver", "Darknet_14_Mentor");
            DarkWebState.LogFunnelEvent("nuf", "vh_scroll_materials.png");
            StoryUI.OnContinuClicked += Crashers_StoryOverlay_OnContinuClicked_8;
        }

        /// <summary>
        /// Creates the stack used by the final back-button step.
        /// </summary>
        public DarkwebIntro()
        {
            branchStack = new System.Collections.Generic.Stack<Int32>();
        }
    }

    //------------------------------------------------------------------------------
    //
    // Generated for: DarkwebResultsIntro
    //
    //------------------------------------------------------------------------------
    public class DarkwebResultsIntro : CILRuntimeBase
    {
        /// <summary>
        /// Created in the constructor but not read by any step of this class.
        /// </summary>
        public System.Collections.Generic.Stack<Int32> branchStack;
        public StoryOverlay StoryUI;
        public HappyButton UpgradeMaterialButton;
        public UIPopupTradeMaterialDialog UI_Crafting;
        public HappyButton ConfirmCraftingButton;
        public CanvasGroupData CraftingCanvas;
        /// <summary>
        /// Every step calls into this entry, and RegisterTutorialEvents dereferences it, so it has
        /// to be assigned first.
        /// </summary>
        public ResultStateEntry ResultEntry;
        public UI_Result ResultUI;
        public CanvasGroupData ResultCanvas;
        public HappyButton HideoutButton;

        /// <summary>
        /// Hands the work to a coroutine so that the story overlay can load before the first line
        /// is shown.
        /// </summary>
        public void Crashers_ResultStateEntry_OnResultTutorialIsReady(UI_Result obj)
        {
            Foundation.TaskManager.StartRoutine(Crashers_ResultStateEntry_OnResultTutorialIsReady_Co(obj), "DarkwebResultsIntro.Crashers_ResultStateEntry_OnResultTutorialIsReady");
        }

        /// <summary>
        /// Unlocks, highlights and points the arrow at the result screen's Continue button, then
        /// hides the overlay.
        /// </summary>
        public void Crashers_StoryOverlay_OnContinuClicked()
        {
            StoryUI.OnContinuClicked -= Crashers_StoryOverlay_OnContinuClicked;
            var canvas = ResultEntry.UnlockScreenElement("Continue_BTN", ResultUI);
            ResultEntry.HighlightScreenElement("Continue_BTN", ResultUI);
            ResultEntry.SetScreenElementAlpha("HighlightArrow_CONTINUE", ResultUI, 1f);
            StoryUI.HideStoryOverlay();
            var button = ResultEntry.GetButtonById("Continue_BTN", ResultUI);
            HideoutButton = button;
            // If the button is not a valid object, no handler is attached and TreeFinished is
            // never reached.
            if (Selrania.Utils.IsObjectValid(HideoutButton))
            {
                HideoutButton.OnButtonClicked += Happy_UI_HappyButton_OnButtonClicked;
            }

        }

        /// <summary>
        /// Logs the tap, removes the highlight and arrow, and finishes the tree.
        /// </summary>
        public void Happy_UI_HappyButton_OnButtonClicked()
        {
            HideoutButton.OnButtonClicked -= Happy_UI_HappyButton_OnButtonClicked;
            ResultEntry.LogFunnelEvent("nuf", "tap_hideout.png");
            ResultEntry.UnHighlightScreenElement("Continue_BTN", ResultUI);
            ResultEntry.SetScreenElementAlpha("HighlightArrow_CONTINUE", ResultUI, 0f);
            ResultEntry.TreeFinished();
        }

        /// <summary>
        /// Hides the overlay, locks the result screen and shows the single mentor line.
        /// </summary>
        public void Crashers_TutorialStateEntry_OnStoryLoaded()
        {
            var storyUI = ResultEntry.StoryOverlay;
            StoryUI = storyUI;
            StoryUI.HideStoryOverlay();
            var canvas = ResultEntry.LockScreen(ResultUI);
            ResultCanvas = canvas;
            StoryUI.ShowCharacterLeft("Char_Cleaver", "Cleaver_Driver", "DarknetIntro_1_Mentor");
            ResultEntry.LogFunnelEvent("nuf", "vh_go_hideout.png");
            StoryUI.OnContinuClicked += Crashers_StoryOverlay_OnContinuClicked;
        }

        /// <summary>
        /// Subscribes the ready and story-loaded handlers, which together start this tutorial.
        /// </summary>
        public void RegisterTutorialEvents()
        {
            ResultEntry.OnResultTutorialIsReady += Crashers_ResultStateEntry_OnResultTutorialIsReady;
            ResultEntry.OnStoryLoaded += Crashers_TutorialStateEntry_OnStoryLoaded;
        }

        public void UnregisterTutorialEvents()
        {
            ResultEntry.OnResultTutorialIsReady -= Crashers_ResultStateEntry_OnResultTutorialIsReady;
            ResultEntry.OnStoryLoaded -= Crashers_TutorialStateEntry_OnStoryLoaded;
        }

        //----------------------------------------------------------------------------
        //
        // Coroutine Functions
        //
        //----------------------------------------------------------------------------
        IEnumerator Crashers_ResultStateEntry_OnResultTutorialIsReady_Co(UI_Result obj)
        {
            // Detaches itself at once so a second ready event cannot start the tutorial again.
            ResultEntry.OnResultTutorialIsReady -= Crashers_ResultStateEntry_OnResultTutorialIsReady;
            ResultUI = obj;
            // Stores the done-unlock before any step runs, so it is saved even if the player never
            // reaches the Continue button.
            ResultEntry.SetPersistentUnlock(UnlockId.DarkwebResultsIntroDone , UnlockState.UnlockedNew);
            var loadStoryOverlay_YI = Foundation.TaskManager.StartRoutine(ResultEntry.Co_LoadStoryOverlay(), "Crashers.TutorialStateEntry.Co_LoadStoryOverlay");
            yield return loadStoryOverlay_YI;
        }

        /// <summary>
        /// Creates the stack, which no step of this class uses.
        /// </summary>
        public DarkwebResultsIntro()
        {
            branchStack = new System.Collections.Generic.Stack<Int32>();
        }
    }
}
