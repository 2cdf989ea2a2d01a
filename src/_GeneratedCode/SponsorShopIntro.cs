/*
 * Runs the sponsor shop tutorial through handlers on a Crashers.ShopStateEntry, the shop UI and
 * its StoryOverlay, each step unsubscribing itself before wiring the next. After SubscribeEvents,
 * the tutorial-ready state machine claims the tutorial, stores the shop and active top bar and
 * loads the overlay; the story-loaded handler locks the shop and shows the first mentor line. The
 * first continue click branches on whether a sponsor is already active: if so it goes straight to
 * the closing mentor line, otherwise it unlocks the sponsor buy button and waits for a purchase
 * and a Continue press. The closing step records SponsorShopIntroDone, restores the top bar and
 * resets held locks before TreeFinished.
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
    public class SponsorShopIntro : Raltebex.CILRuntimeBase
    {
        [System.Runtime.CompilerServices.SpecialName]
        public System.Collections.Generic.Stack<int> callStack = new System.Collections.Generic.Stack<int> ();
        public Crashers.ShopStateEntry ShopEntry;
        Crashers.UI_Shop ShopUI;
        Crashers.CanvasGroupData ShopCanvas;
        Crashers.StoryOverlay StoryUI;
        public Crashers.UI_Topbar TopbarUI;
        public Crashers.CanvasGroupData TopbarCanvas;
        public Happy.UI.HappyButton HappyBackBTN;
        public Happy.UI.HappyButton ContinueButton;
        /// <summary>
        /// Holds the record from unlocking BUY_SPONSOR_BTN; it is assigned only on the purchase
        /// path, while the closing step passes it to ResetCanvasElement on both paths.
        /// </summary>
        public Crashers.CanvasGroupData BuyTurboBTN;
        public void Crashers_ShopStateEntry_OnShopTutorialIsReady (Crashers.UI_Shop obj)
        {
            SponsorShopIntro fsm_this = this;

            Foundation.TaskManager.StartRoutine (
            fsm_this.Crashers_ShopStateEntry_OnShopTutorialIsReady_Co( obj ), "SponsorShopIntro.Crashers_ShopStateEntry_OnShopTutorialIsReady"	);
            return;
        }
        public void Crashers_StoryOverlay_OnContinuClicked ()
        {
            StoryUI.OnContinuClicked -= Crashers_StoryOverlay_OnContinuClicked;
            ShopEntry.LogFunnelEvent( "nuf", "vh_sponsor_shop_intro.png" );
            bool checkIfActiveSponsorFetch = ShopUI.CheckIfActiveSponsor();;
            // With an active sponsor, Selrania.Utils.Forward is called twice and control drops to
            // the closing mentor line below; otherwise the method returns early after arming the
            // purchase path.
            if (checkIfActiveSponsorFetch)
            {
                Selrania.Utils.Forward();
                Selrania.Utils.Forward();
            }

            else
            {
                StoryUI.HideStoryOverlay();
                Crashers.CanvasGroupData unlockScreenElementFetch = ShopEntry.UnlockScreenElement( "BUY_SPONSOR_BTN", ShopUI );;
                BuyTurboBTN = unlockScreenElementFetch;
                ShopEntry.SetScreenElementAlpha( "ARROW_SPONSOR", ShopUI, 1f );
                // The purchase event must fire before any Continue button is wired.
                ShopUI.OnSponsorPurchased += Crashers_UI_Shop_OnSponsorPurchased;
                return;
            }

            // Same continuation as the Continue button handler, so both paths reach
            // SPONSORSHOP_03_MENTOR and the same closing handler.
            ShopEntry.LogFunnelEvent( "nuf", "vh_sponsor_shop_cont_pressed.png" );
            StoryUI.ShowCharacterLeft( "Char_Cleaver", "Cleaver_Driver", "SPONSORSHOP_03_MENTOR" );
            StoryUI.OnContinuClicked += Crashers_StoryOverlay_OnContinuClicked_1;
            return;
        }
        public void Crashers_StoryOverlay_OnContinuClicked_1 ()
        {
            StoryUI.OnContinuClicked -= Crashers_StoryOverlay_OnContinuClicked_1;
            // The overlay is hidden by the variant that keeps the top bar locked; EnableTopBar
            // follows once the persistent unlock and funnel event are recorded.
            StoryUI.HideStoryOverlayWithoutUnlockingTopbar();
            ShopEntry.SetPersistentUnlock( Crashers.UnlockId.SponsorShopIntroDone, UnlockState.UnlockedNew );
            ShopEntry.LogFunnelEvent( "nuf", "vh_sponsor_shop_finished.png" );
            ShopEntry.EnableTopBar();
            ShopEntry.ResetCanvasElement( ShopCanvas );
            ShopEntry.ResetCanvasElement( BuyTurboBTN );
            ShopEntry.TreeFinished();
            return;
        }
        public void Happy_UI_HappyButton_OnButtonClicked ()
        {
            ContinueButton.OnButtonClicked -= Happy_UI_HappyButton_OnButtonClicked;
            ShopEntry.LogFunnelEvent( "nuf", "vh_sponsor_shop_cont_pressed.png" );
            StoryUI.ShowCharacterLeft( "Char_Cleaver", "Cleaver_Driver", "SPONSORSHOP_03_MENTOR" );
            StoryUI.OnContinuClicked += Crashers_StoryOverlay_OnContinuClicked_1;
            return;
        }
        public void Crashers_UI_Shop_OnSponsorPurchased ()
        {
            ShopUI.OnSponsorPurchased -= Crashers_UI_Shop_OnSponsorPurchased;
            ShopEntry.LogFunnelEvent( "nuf", "vh_sponsor_shop_sponsor_purchased.png" );
            ShopEntry.SetScreenElementAlpha( "ARROW_SPONSOR", ShopUI, 0f );
            // CONTINUE_BUTTON is looked up only after the purchase and subscribed without a
            // validity check, so the lookup must find the button.
            Happy.UI.HappyButton buttonByIdFetch = ShopEntry.GetButtonById( "CONTINUE_BUTTON", ShopUI );;
            ContinueButton = buttonByIdFetch;
            ContinueButton.OnButtonClicked += Happy_UI_HappyButton_OnButtonClicked;
            return;
        }
        public void Crashers_TutorialStateEntry_OnStoryLoaded ()
        {
            Crashers.StoryOverlay storyFetch = ShopEntry.StoryOverlay;;
            StoryUI = storyFetch;
            // TopbarUI was set from ActiveTopbarUI by the readiness state machine, so that state
            // machine must have succeeded before this handler runs.
            Happy.UI.HappyButton buttonByIdFetch = ShopEntry.GetButtonById( "Back_BTN", TopbarUI );;
            HappyBackBTN = buttonByIdFetch;
            ShopEntry.DisableTopBar();
            StoryUI.HideStoryOverlay();
            // This shop lock, kept in ShopCanvas, is released in the closing step.
            Crashers.CanvasGroupData lockScreenFetch = ShopEntry.LockScreen( ShopUI );;
            ShopCanvas = lockScreenFetch;
            StoryUI.ShowCharacterLeft( "Char_Cleaver", "Cleaver_Driver", "SPONSORSHOP_02_MENTOR" );
            StoryUI.OnContinuClicked += Crashers_StoryOverlay_OnContinuClicked;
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
            return new Crashers_ShopStateEntry_OnShopTutorialIsReady_Co_c__Iterator15( ){ owner = this, obj = obj };
        }
        private sealed class Crashers_ShopStateEntry_OnShopTutorialIsReady_Co_c__Iterator15 : System.Collections.IEnumerator
        {
            internal int state;
            internal object current;
            internal Raltebex.Generated.SponsorShopIntro owner;
            internal Crashers.UI_Shop obj;
            internal string entryName;
            internal bool isRunning;
            internal Crashers.UI_Topbar topbar;
            internal YieldInstruction local;
            public Crashers_ShopStateEntry_OnShopTutorialIsReady_Co_c__Iterator15 (){}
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
                        owner.ShopEntry.OnShopTutorialIsReady -= owner.Crashers_ShopStateEntry_OnShopTutorialIsReady;
                        entryName = owner.ShopEntry.name;
                        isRunning = owner.ShopEntry.SetTutorialRunning(entryName);
                        if (isRunning)
                        {
                            owner.ShopUI = obj;
                            // The active top bar is captured alongside ShopUI, and only when
                            // SetTutorialRunning succeeds.
                            topbar = owner.ShopEntry.ActiveTopbarUI;;
                            owner.TopbarUI = topbar;
                            local = Foundation.TaskManager.StartRoutine(owner.ShopEntry.Co_LoadStoryOverlay(), "Crashers.TutorialStateEntry.Co_LoadStoryOverlay");
                            current = local;
                            state = 1;
                            return true;
                        }

                        break;
                    }

                    case 1:
                    {
                        // Ends after the overlay load; on refusal the break reaches TreeFinished
                        // after the switch instead.
                        return false;
                    }
                }

                owner.ShopEntry.TreeFinished();
                return false;
            }
        }
    }
}
