/*
 * Runs the shop tutorial as a chain of event handlers on a Crashers.ShopStateEntry, its
 * StoryOverlay and several HappyButtons, where each handler unsubscribes itself and subscribes the
 * next step. SubscribeEvents must come first; the tutorial-ready state machine claims the
 * tutorial, stores the shop UI and loads the overlay, and the story-loaded handler locks the shop
 * and starts the mentor dialogue. One chain steps the dialogue to a persistent ShopIntroDone
 * unlock; another unlocks the tutorial crate, follows popup closures by name and ends on the Back
 * button. Canvas records from locks are kept in fields so later steps can reset them.
 */
using GameSparks.Core;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Serialization;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using Facebook.Unity;
using GameSparks.RT;
using System.Security.Cryptography;
using Crashers;
using Selrania;
namespace Raltebex.Generated
{
    public class ShopIntro : Raltebex.CILRuntimeBase
    {
        [System.Runtime.CompilerServices.SpecialName]
        public System.Collections.Generic.Stack<int> callStack = new System.Collections.Generic.Stack<int> ();
        public Crashers.ShopStateEntry ShopEntry;
        /// <summary>
        /// Set by the tutorial-ready state machine only when SetTutorialRunning succeeds; every
        /// shop element lookup in this class passes it.
        /// </summary>
        Crashers.UI_Shop ShopUI;
        /// <summary>
        /// Holds the record returned by LockScreen for the final ResetCanvasElement; each relock of
        /// the shop replaces it.
        /// </summary>
        Crashers.CanvasGroupData ShopCanvas;
        /// <summary>
        /// Taken from ShopEntry.StoryOverlay in the story-loaded handler; every dialogue line and
        /// call to action goes through it.
        /// </summary>
        Crashers.StoryOverlay StoryUI;
        public Happy.UI.HappyButton HappyCrateBTN;
        public Crashers.UI_Topbar TopbarUI;
        public Crashers.CanvasGroupData TopbarCanvas;
        public Happy.UI.HappyButton HappyBackBTN;
        public Happy.UI.HappyButton HappyTutorialCrate;
        public Happy.UI.HappyButton HappyPopupConfirmBtn;
        public Happy.UI.HappyButton HappyPopupDismissBtn;
        public Happy.UI.HappyButton HappyCloseBtn;
        /// <summary>
        /// In this class these four records are only read, by the Back button handler, which passes
        /// each to ResetCanvasElement.
        /// </summary>
        public Crashers.CanvasGroupData HealthButtonCanvas;
        public Crashers.CanvasGroupData BackButtonCanvas;
        public Crashers.CanvasGroupData CreditsButtonCanvas;
        public Crashers.CanvasGroupData GoldButtonCanvas;
        public void Crashers_ShopStateEntry_OnShopTutorialIsReady (Crashers.UI_Shop obj)
        {
            ShopIntro fsm_this = this;

            // Starts the readiness state machine as a named routine, passing on the shop UI the
            // event delivered.
            Foundation.TaskManager.StartRoutine (
            fsm_this.Crashers_ShopStateEntry_OnShopTutorialIsReady_Co( obj ), "ShopIntro.Crashers_ShopStateEntry_OnShopTutorialIsReady"	);
            return;
        }
        public void Crashers_StoryOverlay_OnContinuClicked ()
        {
            // Unsubscribes first so a repeated continue click does not unlock the crate twice; the
            // unlock result is not kept.
            StoryUI.OnContinuClicked -= Crashers_StoryOverlay_OnContinuClicked;
            Crashers.CanvasGroupData unlockScreenElementFetch = ShopEntry.UnlockScreenElement( "TutorialCrate", ShopUI );;
            StoryUI.HideStoryOverlay();
            StoryUI.ShowCallToAction( "Crafting_5g_CTA" );
            // The crate button is checked with IsObjectValid before subscribing, so a lookup that
            // yields no valid button skips the subscription and the crate path stops here.
            Happy.UI.HappyButton getButtonByIdFetch = ShopEntry.GetButtonById( "TutorialCrate", ShopUI );;
            HappyTutorialCrate = getButtonByIdFetch;
            bool isObjectValidFetch = Selrania.Utils.IsObjectValid( HappyTutorialCrate );;
            if (isObjectValidFetch)
            {
                HappyTutorialCrate.OnButtonClicked += Happy_UI_HappyButton_OnButtonClicked_1;
            }

            return;
        }
        public void Happy_UI_HappyButton_OnButtonClicked ()
        {
            // Last step of the crate path: hides the Back arrow and highlight, locks the button
            // again, then hands every stored canvas record to ResetCanvasElement before
            // TreeFinished.
            HappyBackBTN.OnButtonClicked -= Happy_UI_HappyButton_OnButtonClicked;
            ShopEntry.SetScreenElementAlpha( "HighlightArrow_BACK", TopbarUI, 0f );
            ShopEntry.UnHighlightScreenElement( "Back_BTN", TopbarUI );
            UnityEngine.UI.Graphic getScreenElementByIdFetch = ShopEntry.GetScreenElementById( "Back_BTN", TopbarUI );;
            Crashers.CanvasGroupData lockScreenElementFetch = ShopEntry.LockScreenElement( getScreenElementByIdFetch );;
            ShopEntry.ResetCanvasElement( HealthButtonCanvas );
            ShopEntry.ResetCanvasElement( BackButtonCanvas );
            ShopEntry.ResetCanvasElement( CreditsButtonCanvas );
            ShopEntry.ResetCanvasElement( GoldButtonCanvas );
            ShopEntry.ResetCanvasElement( ShopCanvas );
            ShopEntry.ResetCanvasElement( TopbarCanvas );
            ShopEntry.TreeFinished();
            return;
        }
        public void Happy_UI_HappyButton_OnButtonClicked_1 ()
        {
            ShopIntro fsm_this = this;

            // Work after the crate click needs a 0.1 second pause, so it runs as a routine.
            Foundation.TaskManager.StartRoutine (
            fsm_this.Happy_UI_HappyButton_OnButtonClicked_1_Co(	), "ShopIntro.Happy_UI_HappyButton_OnButtonClicked_1"	);
            return;
        }
        public void Crashers_TutorialEntry_OnPopupClosed (string obj)
        {
            ShopIntro fsm_this = this;

            Foundation.TaskManager.StartRoutine (
            fsm_this.Crashers_TutorialEntry_OnPopupClosed_Co( obj ), "ShopIntro.Crashers_TutorialEntry_OnPopupClosed"	);
           return;
        }
        public void Crashers_TutorialEntry_OnPopupClosed_1 (string obj)
        {
            // First link of the popup chain: only a closure named ShowPurchaseContentPopup moves
            // it on; any other name is ignored and the handler stays subscribed.
            bool compareStringsFetch = StringFunctions.CompareStrings( obj, "ShowPurchaseContentPopup", StringCompareMode.Equal );;
            if (compareStringsFetch)
            {
                ShopEntry.OnPopupClosed -= Crashers_TutorialEntry_OnPopupClosed_1;
                // Each link swaps itself for the next, so the closures must arrive as
                // ShowPurchaseContentPopup, then GSLoading, then CrateRewardPopup; a name out of
                // order leaves the current link waiting.
                ShopEntry.OnPopupClosed += Crashers_TutorialEntry_OnPopupClosed_2;
                LogFunctions.FeedbackLog( "Attached to Loading popup", LogFunctions.LogType.Warning );
            }

            return;
        }
        public void Crashers_TutorialEntry_OnPopupClosed_2 (string obj)
        {
            bool compareStringsFetch = StringFunctions.CompareStrings( obj, "GSLoading", StringCompareMode.Equal );;
            if (compareStringsFetch)
            {
                ShopEntry.OnPopupClosed -= Crashers_TutorialEntry_OnPopupClosed_2;
                // Hands over to the reward-popup handler, which runs as a routine because it
                // pauses 0.1 seconds.
                ShopEntry.OnPopupClosed += Crashers_TutorialEntry_OnPopupClosed;
                LogFunctions.FeedbackLog( "Attached to Crate reward popup", LogFunctions.LogType.Warning );
            }

            return;
        }
        public void Happy_UI_HappyButton_OnButtonClicked_2 ()
        {
            HappyPopupConfirmBtn.OnButtonClicked -= Happy_UI_HappyButton_OnButtonClicked_2;
            return;
        }
        public void Happy_UI_HappyButton_OnButtonClicked_3 ()
        {
            HappyPopupDismissBtn.OnButtonClicked -= Happy_UI_HappyButton_OnButtonClicked_3;
            // Waits for the next popup closure; the matching routine checks for
            // ShowPurchaseContentPopup and relocks the shop after 0.1 seconds.
            ShopEntry.OnPopupClosed += Crashers_TutorialEntry_OnPopupClosed_3;
            LogFunctions.FeedbackLog( "Attached to Crate content popup", LogFunctions.LogType.Warning );
            return;
        }
        public void Crashers_TutorialEntry_OnPopupClosed_3 (string obj)
        {
            ShopIntro fsm_this = this;

            Foundation.TaskManager.StartRoutine (
            fsm_this.Crashers_TutorialEntry_OnPopupClosed_3_Co( obj ), "ShopIntro.Crashers_TutorialEntry_OnPopupClosed_3"	);
            return;
        }
        public void Crashers_StoryOverlay_OnContinuClicked_1 ()
        {
            // Each continue click swaps itself for the next handler, stepping the mentor lines
            // SHOP_2B, SHOP_3B and SHOP_4 in that order before the final step closes the overlay.
            StoryUI.OnContinuClicked -= Crashers_StoryOverlay_OnContinuClicked_1;
            StoryUI.ShowCharacterLeft( "Char_Cleaver", "Cleaver_Driver", "SHOP_3B_MENTOR" );
            StoryUI.OnContinuClicked += Crashers_StoryOverlay_OnContinuClicked_2;
            return;
        }
        public void Crashers_StoryOverlay_OnContinuClicked_2 ()
        {
            StoryUI.OnContinuClicked -= Crashers_StoryOverlay_OnContinuClicked_2;
            StoryUI.ShowCharacterLeft( "Char_Cleaver", "Cleaver_Driver", "SHOP_4_MENTOR" );
            StoryUI.OnContinuClicked += Crashers_StoryOverlay_OnContinuClicked_3;
            return;
        }
        public void Crashers_StoryOverlay_OnContinuClicked_3 ()
        {
            StoryUI.OnContinuClicked -= Crashers_StoryOverlay_OnContinuClicked_3;
            StoryUI.HideStoryOverlay();
            // Marks the intro as done persistently, then releases the shop lock taken in the
            // story-loaded handler and ends the tree.
            ShopEntry.SetPersistentUnlock( Crashers.UnlockId.ShopIntroDone, UnlockState.UnlockedNew );
            ShopEntry.ResetCanvasElement( ShopCanvas );
            ShopEntry.TreeFinished();
            return;
        }
        public void Crashers_TutorialStateEntry_OnStoryLoaded ()
        {
            Crashers.StoryOverlay storyFetch = ShopEntry.StoryOverlay;;
            StoryUI = storyFetch;
            // Disables the top bar and locks the shop screen before the first mentor line; the
            // lock record goes to ShopCanvas for the final reset.
            ShopEntry.DisableTopBar();
            StoryUI.HideStoryOverlay();
            Crashers.CanvasGroupData lockScreenFetch = ShopEntry.LockScreen( ShopUI );;
            ShopCanvas = lockScreenFetch;
            StoryUI.ShowCharacterLeft( "Char_Cleaver", "Cleaver_Driver", "SHOP_2B_MENTOR" );
            StoryUI.OnContinuClicked += Crashers_StoryOverlay_OnContinuClicked_1;
            return;
        }
        public void SubscribeEvents ()
        {
            ShopEntry.OnShopTutorialIsReady += Crashers_ShopStateEntry_OnShopTutorialIsReady;
            ShopEntry.OnStoryLoaded += Crashers_TutorialStateEntry_OnStoryLoaded;
        }
        public void UnsubscribeEvents ()
        {
            ShopEntry.OnShopTutorialIsReady -= Crashers_ShopStateEntry_OnShopTutorialIsReady;
            ShopEntry.OnStoryLoaded -= Crashers_TutorialStateEntry_OnStoryLoaded;
        }
        System.Collections.IEnumerator Crashers_ShopStateEntry_OnShopTutorialIsReady_Co ( Crashers.UI_Shop obj )
        {
            // Each factory hands its state machine this instance and the event argument; state
            // starts at 0.
            return new Crashers_ShopStateEntry_OnShopTutorialIsReady_Co_c__Iterator10( ){ owner = this, obj = obj };
        }
        System.Collections.IEnumerator Happy_UI_HappyButton_OnButtonClicked_1_Co (  )
        {
            return new Happy_UI_HappyButton_OnButtonClicked_1_Co_c__Iterator11( ){ owner = this };
        }
        System.Collections.IEnumerator Crashers_TutorialEntry_OnPopupClosed_Co ( string obj )
        {
            return new Crashers_TutorialEntry_OnPopupClosed_Co_c__Iterator12( ){ owner = this, obj = obj };
        }
        System.Collections.IEnumerator Crashers_TutorialEntry_OnPopupClosed_3_Co ( string obj )
        {
            return new Crashers_TutorialEntry_OnPopupClosed_3_Co_c__Iterator13( ){ owner = this, obj = obj };
        }
        private sealed class Crashers_ShopStateEntry_OnShopTutorialIsReady_Co_c__Iterator10 : System.Collections.IEnumerator
        {
            internal int state;
            internal object current;
            internal Raltebex.Generated.ShopIntro owner;
            internal Crashers.UI_Shop obj;
            internal string entryName;
            internal bool isRunning;
            internal YieldInstruction local;
            public Crashers_ShopStateEntry_OnShopTutorialIsReady_Co_c__Iterator10 (){}
            public void Reset ()
            {
            }

            object System.Collections.IEnumerator.Current
            {
                get
                {
                    return current;
                }
            }

            public bool MoveNext ()
            {
                switch (state)
                {
                    default:
                    {
                        return false;
                    }

                    case 0:
                    {
                        // Unsubscribes before anything else so the tutorial-ready event starts
                        // this flow once per SubscribeEvents call.
                        owner.ShopEntry.OnShopTutorialIsReady -= owner.Crashers_ShopStateEntry_OnShopTutorialIsReady;
                        entryName = owner.ShopEntry.name;
                        // When SetTutorialRunning refuses, the break falls through to TreeFinished
                        // after the switch; ShopUI is stored only on success.
                        isRunning = owner.ShopEntry.SetTutorialRunning(entryName);
                        if (isRunning)
                        {
                            owner.ShopUI = obj;
                            local = Foundation.TaskManager.StartRoutine(owner.ShopEntry.Co_LoadStoryOverlay(), "Crashers.TutorialStateEntry.Co_LoadStoryOverlay");
                            current = local;
                            state = 1;
                            return true;
                        }

                        break;
                    }

                    case 1:
                    {
                        // Enumeration ends once the overlay load has been waited on; the dialogue
                        // then starts from the story-loaded handler.
                        return false;
                    }
                }

                owner.ShopEntry.TreeFinished();
                return false;
            }
        }
        private sealed class Happy_UI_HappyButton_OnButtonClicked_1_Co_c__Iterator11 : System.Collections.IEnumerator
        {
            internal int state;
            internal object current;
            internal Raltebex.Generated.ShopIntro owner;
            internal UnityEngine.UI.Graphic tutorialCrate;
            internal Crashers.CanvasGroupData tutorialCrateCanvas;
            internal UnityEngine.UI.Graphic nahButton;
            internal Crashers.CanvasGroupData nahButtonCanvas;
            internal UnityEngine.UI.Graphic closeButton;
            internal Crashers.CanvasGroupData closeButtonCanvas;
            public Happy_UI_HappyButton_OnButtonClicked_1_Co_c__Iterator11 (){}
            public void Reset ()
            {
            }

            object System.Collections.IEnumerator.Current
            {
                get
                {
                    return current;
                }
            }

            public bool MoveNext ()
            {
                switch (state)
                {
                    default:
                    {
                        return false;
                    }

                    case 0:
                    {
                        // Detaches from the crate button so the click is handled once, hides the
                        // overlay and locks the crate element.
                        owner.HappyTutorialCrate.OnButtonClicked -= owner.Happy_UI_HappyButton_OnButtonClicked_1;
                        owner.StoryUI.HideStoryOverlay();
                        tutorialCrate = owner.ShopEntry.GetScreenElementById( "TutorialCrate", owner.ShopUI );
                        tutorialCrateCanvas = owner.ShopEntry.LockScreenElement( tutorialCrate );
                        // Yields a 0.1 second WaitForSeconds; state 1 runs after that delay.
                        current = new WaitForSeconds( 0.1f );
                        state = 1;
                        return true;
                    }

                    case 1:
                    {
                        // Locks the popup's Nah and X buttons, shows the GETBOX arrow and enters
                        // the popup chain at its first link; returning false ends the routine
                        // without advancing state.
                        nahButton = owner.ShopEntry.GetScreenElementById( "PopupNahBtn", owner.ShopUI );
                        nahButtonCanvas = owner.ShopEntry.LockScreenElement( nahButton );
                        closeButton = owner.ShopEntry.GetScreenElementById( "PopupXBtn", owner.ShopUI );
                        closeButtonCanvas = owner.ShopEntry.LockScreenElement( closeButton );
                        owner.ShopEntry.SetScreenElementAlpha( "HighlightArrow_GETBOX", owner.ShopUI, 1f );
                        owner.ShopEntry.OnPopupClosed += owner.Crashers_TutorialEntry_OnPopupClosed_1;
                        LogFunctions.FeedbackLog( "Attached to Crate content popup", LogFunctions.LogType.Warning );
                        return false;
                    }
                }
            }
        }
        private sealed class Crashers_TutorialEntry_OnPopupClosed_Co_c__Iterator12 : System.Collections.IEnumerator
        {
            internal int state;
            internal object current;
            internal Raltebex.Generated.ShopIntro owner;
            internal string obj;
            internal bool isRewardPopup;
            internal int materialAmount;
            internal bool hasMaterial;
            internal UnityEngine.UI.Graphic crateButton;
            internal Crashers.CanvasGroupData crateButtonCanvas;
            internal UnityEngine.UI.Graphic tutorialCrate;
            internal Crashers.CanvasGroupData tutorialCrateCanvas;
            internal Crashers.CanvasGroupData shopCanvas;
            internal Crashers.CanvasGroupData topbarCanvas;
            internal Crashers.CanvasGroupData backButtonCanvas;
            internal Happy.UI.HappyButton backButton;
            internal bool isBackButtonValid;
            public Crashers_TutorialEntry_OnPopupClosed_Co_c__Iterator12 (){}
            public void Reset ()
            {
            }

            object System.Collections.IEnumerator.Current
            {
                get
                {
                    return current;
                }
            }

            public bool MoveNext ()
            {
                switch (state)
                {
                    default:
                    {
                        return false;
                    }

                    case 0:
                    {
                        // Only a closure named CrateRewardPopup pushes the 0 that the check after
                        // the switch reads.
                        isRewardPopup = StringFunctions.CompareStrings( obj, "CrateRewardPopup", StringCompareMode.Equal );;
                        if (isRewardPopup)
                        {
                            owner.callStack.Push( 0 );
                            // Material1Uncommon is compared with 1: an amount of 0 logs nothing,
                            // an amount of 3 logs the warning, and the flow continues the same way
                            // in both cases.
                            materialAmount = owner.ShopEntry.GetUserMaterialAmount( "Material1Uncommon" );;
                            hasMaterial = FractionStandardLibrary.GreaterEqual_Int( materialAmount, 1 );;
                            if (hasMaterial)
                            {
                                LogFunctions.FeedbackLog( "Account changed", LogFunctions.LogType.Warning );
                            }
                        }

                        break;
                    }

                    case 1:
                    {
                        // State 1 relocks the shop and top bar, storing the new records for the
                        // Back handler's reset, then unlocks and highlights the Back button with
                        // its arrow and call to action.
                        shopCanvas = owner.ShopEntry.LockScreen( owner.ShopUI );
                        owner.ShopCanvas = shopCanvas;
                        topbarCanvas = owner.ShopEntry.LockScreen( owner.TopbarUI );
                        owner.TopbarCanvas = topbarCanvas;
                        backButtonCanvas = owner.ShopEntry.UnlockScreenElement( "Back_BTN", owner.TopbarUI );
                        owner.ShopEntry.HighlightScreenElement( "Back_BTN", owner.TopbarUI );
                        owner.ShopEntry.SetScreenElementAlpha( "HighlightArrow_BACK", owner.TopbarUI, 1f );
                        owner.StoryUI.ShowCallToAction( "Crafting_5h_CTA" );
                        backButton = owner.ShopEntry.GetButtonById( "Back_BTN", owner.TopbarUI );
                        owner.HappyBackBTN = backButton;
                        isBackButtonValid = Selrania.Utils.IsObjectValid( backButton );;
                        // The Back handler is attached only when the looked-up button is valid.
                        if (isBackButtonValid)
                        {
                            owner.HappyBackBTN.OnButtonClicked += owner.Happy_UI_HappyButton_OnButtonClicked;
                        }

                        // Control reaches the stack check again; with the single 0 from state 0
                        // already popped, enumeration ends.
                        break;
                    }
                }

                // Count is checked before Pop so an empty stack, as after a non-matching name,
                // ends the routine instead of throwing; the top entry is popped even when it is
                // not 0.
                if (owner.callStack.Count > 0 && owner.callStack.Pop() == 0)
                {
                    // Leaves the popup chain, locks the crate and tutorial crate elements and
                    // waits 0.1 seconds before state 1 builds the Back button step.
                    owner.ShopEntry.OnPopupClosed -= owner.Crashers_TutorialEntry_OnPopupClosed;
                    crateButton = owner.ShopEntry.GetScreenElementById( "Crate_BTN", owner.ShopUI );
                    crateButtonCanvas = owner.ShopEntry.LockScreenElement( crateButton );
                    tutorialCrate = owner.ShopEntry.GetScreenElementById( "TutorialCrate", owner.ShopUI );
                    tutorialCrateCanvas = owner.ShopEntry.LockScreenElement( tutorialCrate );
                    current = new WaitForSeconds( 0.1f );
                    state = 1;
                    return true;
                }

                return false;
            }
        }
        private sealed class Crashers_TutorialEntry_OnPopupClosed_3_Co_c__Iterator13 : System.Collections.IEnumerator
        {
            internal int state;
            internal object current;
            internal Raltebex.Generated.ShopIntro owner;
            internal string obj;
            internal bool isPurchasePopup;
            internal Crashers.CanvasGroupData shopCanvas;
            public Crashers_TutorialEntry_OnPopupClosed_3_Co_c__Iterator13 (){}
            public void Reset ()
            {
            }

            object System.Collections.IEnumerator.Current
            {
                get
                {
                    return current;
                }
            }

            public bool MoveNext ()
            {
                switch (state)
                {
                    default:
                    {
                        return false;
                    }

                    case 0:
                    {
                        // Any other popup name ends the routine at once and keeps the handler
                        // subscribed for the next closure.
                        isPurchasePopup = StringFunctions.CompareStrings( obj, "ShowPurchaseContentPopup", StringCompareMode.Equal );;
                        if (isPurchasePopup)
                        {
                            owner.ShopEntry.OnPopupClosed -= owner.Crashers_TutorialEntry_OnPopupClosed_3;
                            current = new WaitForSeconds( 0.1f );
                            state = 1;
                            return true;
                        }

                        break;
                    }

                    case 1:
                    {
                        // After the delay the shop is locked again and ShopCanvas is replaced by
                        // the new record.
                        shopCanvas = owner.ShopEntry.LockScreen( owner.ShopUI );
                        owner.ShopCanvas = shopCanvas;
                        return false;
                    }
                }

                return false;
            }
        }
    }
}
