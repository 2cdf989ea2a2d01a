/*
 * Runs the crafting tutorial on the hideout upgrade screen. Mentor lines set it up, then the
 * player must buy one upgrade, and the tutorial waits for that upgrade to succeed. The
 * upgrade-ready event starts a coroutine that force-unlocks and claims the tutorial, stores the
 * upgrade and top bar screens and loads the story overlay. The story-loaded handler locks the
 * screen, disables the top bar and starts a chain: continue _3, continue _2, buy click _1, upgrade
 * succeeded, continue _1, continue _4. Each handler detaches itself and attaches the next, so the
 * steps run once and in that order, ending with the screen lock reset and TreeFinished.
 */
using Foundation;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Crashers;
using Happy.UI;
using UnityEngine.UI;
using Selrania;
using GameSparks.Api.Responses;
using GameSparks.Api.Messages;

namespace Raltebex.Generated {

	// TREE
    public class CraftingTutorial : CILRuntimeBase
    {
        public Stack<int> StateStack = new Stack<int>();
        
        
        //VARIABLES
        public Crashers.UpgradeStateEntry UpgradeStateEntry;
        /// <summary>
        /// Upgrade screen from the ready event. Most element lookups go through it, and so does the
        /// OnUpgradeSucceeded subscription.
        /// </summary>
        public Crashers.UI_Hideout_Upgrade UpgradeUI;
        /// <summary>
        /// Top bar read from the entry's ActiveTopbarUI when the tutorial is claimed.
        /// </summary>
        public Crashers.UI_Topbar TopbarUI;
        public Crashers.StoryOverlay StoryUI;
        /// <summary>
        /// Lock result from the story-loaded step; the closing step passes it to ResetCanvasElement
        /// to undo that lock.
        /// </summary>
        public Crashers.CanvasGroupData UpgradeCanvas;
        public Crashers.CanvasGroupData TopbarCanvas;
        public Happy.UI.HappyButton HappyCreditsBTN;
        public Crashers.CanvasGroupData HealthButtonCanvas;
        public Crashers.CanvasGroupData BackButtonCanvas;
        public Crashers.CanvasGroupData CreditsButtonCanvas;
        public Crashers.CanvasGroupData GoldButtonCanvas;
        /// <summary>
        /// Buy button stored so its click handler can unsubscribe from the same object.
        /// </summary>
        public Happy.UI.HappyButton UpgradeButton;
        
        public void Crashers_UpgradeStateEntry_OnUpgradeTutorialIsReady(Crashers.UI_Hideout_Upgrade obj)
        {
            TaskManager.StartRoutine(Crashers_UpgradeStateEntry_OnUpgradeTutorialIsReady_Co(obj), "CraftingTutorial.Crashers_UpgradeStateEntry_OnUpgradeTutorialIsReady");
        }

        public void Crashers_StoryOverlay_OnContinuClicked() { StoryUI.OnContinuClicked -= new System.Action(Crashers_StoryOverlay_OnContinuClicked); 
            UpgradeStateEntry.LogFunnelEvent("nuf", "vh_materials_discount.png");
            Graphic _fcc2e9e8e54446fd9992e02f3da8dbc6 = UpgradeStateEntry.GetScreenElementById("Highlight_Materials_BTN", UpgradeUI);
            CanvasGroupData _def02aeb0aeb4e0ea3e5e66011435e00 = UpgradeStateEntry.LockScreenElement(_fcc2e9e8e54446fd9992e02f3da8dbc6);
            UpgradeStateEntry.DisableCanvasObject(_fcc2e9e8e54446fd9992e02f3da8dbc6);
            StoryUI.ShowCharacterLeft("Char_Cleaver", "Cleaver_Driver", "Crafting_5_Mentor");
            UpgradeStateEntry.LogFunnelEvent("nuf", "vh_first_carma.png");
            StoryUI.OnContinuClicked += new System.Action(Crashers_StoryOverlay_OnContinuClicked_3);
        }
        
        /// <summary>
        /// Runs once after the purchase succeeds. It hides the overlay, shows the Crafting_7 line
        /// and then waits for continue _1.
        /// </summary>
        public void Crashers_UI_Hideout_Upgrade_OnUpgradeSucceeded() { UpgradeUI.OnUpgradeSucceeded -= new System.Action(Crashers_UI_Hideout_Upgrade_OnUpgradeSucceeded); 
            StoryUI.HideStoryOverlay();
            StoryUI.ShowCharacterLeft("Char_Cleaver", "Cleaver_Driver", "Crafting_7_Mentor");
            StoryUI.OnContinuClicked += new System.Action(Crashers_StoryOverlay_OnContinuClicked_1);
        }
        
        /// <summary>
        /// First continue after the purchase: logs the confirmation and shows Crafting_10 before
        /// the closing step _4.
        /// </summary>
        public void Crashers_StoryOverlay_OnContinuClicked_1() { StoryUI.OnContinuClicked -= new System.Action(Crashers_StoryOverlay_OnContinuClicked_1); 
            UpgradeStateEntry.LogFunnelEvent("nuf", "vh_carma_confirmation.png");
            StoryUI.ShowCharacterLeft("Char_Cleaver", "Cleaver_Driver", "Crafting_10_Mentor");
            StoryUI.OnContinuClicked += new System.Action(Crashers_StoryOverlay_OnContinuClicked_4);
        }
        
        public void Happy_UI_HappyButton_OnButtonClicked() { HappyCreditsBTN.OnButtonClicked -= new System.Action(Happy_UI_HappyButton_OnButtonClicked); 
            LogFunctions.FeedbackLog("Btn clicked", LogFunctions.LogType.Warning);
            UpgradeStateEntry.UnHighlightScreenElement("CreditShop_BTN", TopbarUI);
            UpgradeStateEntry.SetScreenElementAlpha("HighlightArrow_CREDITS", TopbarUI, 0f);
            Graphic _7de1fc5fdde4466facc1bdf69c244d85 = UpgradeStateEntry.GetScreenElementById("CreditShop_BTN", TopbarUI);
            CanvasGroupData _46b72d4319ab40faae1bc650f45b4f65 = UpgradeStateEntry.LockScreenElement(_7de1fc5fdde4466facc1bdf69c244d85);
            UpgradeStateEntry.ResetCanvasElement(CreditsButtonCanvas);
            UpgradeStateEntry.ResetCanvasElement(BackButtonCanvas);
            UpgradeStateEntry.TreeFinished();
        }
        
        /// <summary>
        /// Buy-button tap: records the reward unlock first and the done unlock second, both before
        /// the upgrade has reported success.
        /// </summary>
        public void Happy_UI_HappyButton_OnButtonClicked_1() { UpgradeButton.OnButtonClicked -= new System.Action(Happy_UI_HappyButton_OnButtonClicked_1); 
            UpgradeStateEntry.SetPersistentUnlock(UnlockId.CraftingTutorialReward, UnlockState.UnlockedNew);
            UpgradeStateEntry.LogFunnelEvent("nuf", "upgrade_carma.png");
            UpgradeStateEntry.SetPersistentUnlock(UnlockId.CraftingTutorialDone, UnlockState.UnlockedNew);
            UpgradeStateEntry.UnHighlightScreenElement("BuyUpgrade_BTN", UpgradeUI);
            UpgradeStateEntry.SetScreenElementAlpha("HighlightArrow_BUY", UpgradeUI, 0f);
            Graphic _f5ea580428ae4de98db90c6a55c78e3b = UpgradeStateEntry.GetScreenElementById("BuyUpgrade_BTN", UpgradeUI);
            // Relocks the buy button after the tap; its highlight and arrow have already been
            // removed.
            CanvasGroupData _4bbaa40644d54ae3938a4bab476e987c = UpgradeStateEntry.LockScreenElement(_f5ea580428ae4de98db90c6a55c78e3b);
            // The next dialogue depends on the upgrade screen's success event rather than on a
            // continue click, so nothing advances until the purchase completes.
            UpgradeUI.OnUpgradeSucceeded += new System.Action(Crashers_UI_Hideout_Upgrade_OnUpgradeSucceeded);
        }
        
        /// <summary>
        /// Interactive step: hides the dialogue, unlocks Carma_BTN and BuyUpgrade_BTN, highlights
        /// the buy button and shows its arrow.
        /// </summary>
        public void Crashers_StoryOverlay_OnContinuClicked_2() { StoryUI.OnContinuClicked -= new System.Action(Crashers_StoryOverlay_OnContinuClicked_2); 
            StoryUI.HideStoryOverlay();
            CanvasGroupData _67ea7ed720d64a98ac90010771ec971d = UpgradeStateEntry.UnlockScreenElement("Carma_BTN", UpgradeUI);
            CanvasGroupData _26fa0556046648c590edfb11af6645af = UpgradeStateEntry.UnlockScreenElement("BuyUpgrade_BTN", UpgradeUI);
            UpgradeStateEntry.HighlightScreenElement("BuyUpgrade_BTN", UpgradeUI);
            UpgradeStateEntry.SetScreenElementAlpha("HighlightArrow_BUY", UpgradeUI, 1f);
            HappyButton _223452bf4e8b40ef93990101c51c1e6a = UpgradeStateEntry.GetButtonById("BuyUpgrade_BTN", UpgradeUI);
            UpgradeButton = _223452bf4e8b40ef93990101c51c1e6a;
            
            // The tap_carma_upgrade funnel event is logged here, when the handler is attached, and
            // only if the button is valid. Without a valid button no click handler is attached.
            bool ca0ea618ef7149649199829924259fcc = Utils.IsObjectValid(_223452bf4e8b40ef93990101c51c1e6a);
            
            if (ca0ea618ef7149649199829924259fcc)
            {
                UpgradeStateEntry.LogFunnelEvent("nuf", "tap_carma_upgrade.png");
                UpgradeButton.OnButtonClicked += new System.Action(Happy_UI_HappyButton_OnButtonClicked_1);
                return;
            }
        }
        
        /// <summary>
        /// First continue after the opening line: shows Crafting_6 and hands over to _2.
        /// </summary>
        public void Crashers_StoryOverlay_OnContinuClicked_3() { StoryUI.OnContinuClicked -= new System.Action(Crashers_StoryOverlay_OnContinuClicked_3); 
            StoryUI.ShowCharacterLeft("Char_Cleaver", "Cleaver_Driver", "Crafting_6_Mentor");
            UpgradeStateEntry.LogFunnelEvent("nuf", "vh_carma_looks.png");
            StoryUI.OnContinuClicked += new System.Action(Crashers_StoryOverlay_OnContinuClicked_2);
        }
        
        /// <summary>
        /// Closing step: hides the overlay and resets the lock held in UpgradeCanvas. It then calls
        /// UnlockCarmaAfterTutorial on the upgrade screen and ends the tree.
        /// </summary>
        public void Crashers_StoryOverlay_OnContinuClicked_4() { StoryUI.OnContinuClicked -= new System.Action(Crashers_StoryOverlay_OnContinuClicked_4); 
            UpgradeStateEntry.LogFunnelEvent("nuf", "vh_continue_upgrading.png");
            StoryUI.HideStoryOverlay();
            UpgradeStateEntry.ResetCanvasElement(UpgradeCanvas);
            UpgradeUI.UnlockCarmaAfterTutorial();
            UpgradeStateEntry.TreeFinished();
        }


		
		public void Crashers_TutorialStateEntry_OnStoryLoaded() 
		{
				StoryOverlay _dd01c2acc7e24e2bba194ed9bc007d14 = UpgradeStateEntry.StoryOverlay;
				StoryUI = _dd01c2acc7e24e2bba194ed9bc007d14;
				StoryUI.HideStoryOverlay();
				CanvasGroupData _cbd9f6c52f934496bc284ecc85d47e81 = UpgradeStateEntry.LockScreen(UpgradeUI);
				UpgradeCanvas = _cbd9f6c52f934496bc284ecc85d47e81;
				// The top bar is disabled after the upgrade screen is locked and stays disabled
				// through every step below.
				UpgradeStateEntry.DisableTopBar();
				// Called after LockScreen, so the upgrade screen's tutorial setup runs while the
				// screen is locked.
				UpgradeUI.StartCarmaTutorial();
				// The materials highlight graphic is first enabled and unlocked. It is then
				// fetched again, locked and disabled, so it ends up hidden and locked before the
				// first line is shown.
				Graphic _307df86e6ee34b62b70aa36ba52d15f9 = UpgradeStateEntry.GetScreenElementById("Highlight_Materials_BTN", UpgradeUI);
				UpgradeStateEntry.EnableCanvasObject(_307df86e6ee34b62b70aa36ba52d15f9);
				CanvasGroupData _e612fe9f9bc44ab0931faeab014f9767 = UpgradeStateEntry.UnlockScreenElement("Highlight_Materials_BTN", UpgradeUI);
				Graphic _c198cbf6afe4411dbe9ee5c8eb610a24 = UpgradeStateEntry.GetScreenElementById("Highlight_Materials_BTN", UpgradeUI);
				CanvasGroupData _372f1deac7c8458581a10e4f8a5bef53 = UpgradeStateEntry.LockScreenElement(_c198cbf6afe4411dbe9ee5c8eb610a24);
				UpgradeStateEntry.DisableCanvasObject(_c198cbf6afe4411dbe9ee5c8eb610a24);
				// Shows Crafting_5, logs the first funnel event and makes _3 the first continue
				// handler.
				StoryUI.ShowCharacterLeft("Char_Cleaver", "Cleaver_Driver", "Crafting_5_Mentor");
				UpgradeStateEntry.LogFunnelEvent("nuf", "vh_first_carma.png");
				StoryUI.OnContinuClicked += new System.Action(Crashers_StoryOverlay_OnContinuClicked_3);
		}
		
		



        private IEnumerator Crashers_UpgradeStateEntry_OnUpgradeTutorialIsReady_Co(Crashers.UI_Hideout_Upgrade obj)
        {
            // Removing the handler first keeps a repeated ready event from starting the tutorial
            // twice.
            UpgradeStateEntry.OnUpgradeTutorialIsReady -= new System.Action<Crashers.UI_Hideout_Upgrade>(Crashers_UpgradeStateEntry_OnUpgradeTutorialIsReady);
            // The tutorial is force-unlocked before it is claimed with SetTutorialRunning.
            UpgradeStateEntry.ForceUnlockTutorial();
            string _12c79e0be0b44beda8aca66287137e12 = UpgradeStateEntry.name;
            bool d5a0eb6de72343e8acdadb6a52ff6086 = UpgradeStateEntry.SetTutorialRunning(_12c79e0be0b44beda8aca66287137e12);
            
            // If SetTutorialRunning returns false, no screens are stored and the tree ends
            // straight away.
            if (d5a0eb6de72343e8acdadb6a52ff6086)
            {
                UpgradeUI = obj;
                // The top bar is captured now, at claim time, for the top bar element lookups.
                UI_Topbar _3d5a9d821e6d4aa7ac32feac234779c9 = UpgradeStateEntry.ActiveTopbarUI;
                TopbarUI = _3d5a9d821e6d4aa7ac32feac234779c9;
                // Yields until the overlay coroutine is done; the dialogue starts in the
                // OnStoryLoaded handler.
                yield return TaskManager.StartRoutine(UpgradeStateEntry.Co_LoadStoryOverlay(), "Crashers.TutorialStateEntry.Co_LoadStoryOverlay");
                yield break;
            }
            
            UpgradeStateEntry.TreeFinished();
            yield break;
        }

        /// <summary>
        /// Both handlers must be attached before the entry raises its ready event; UnregisterEvents
        /// removes the same delegates.
        /// </summary>
        public void RegisterEvents() { UpgradeStateEntry.OnUpgradeTutorialIsReady += new System.Action<Crashers.UI_Hideout_Upgrade>(Crashers_UpgradeStateEntry_OnUpgradeTutorialIsReady);
			UpgradeStateEntry.OnStoryLoaded += new System.Action(Crashers_TutorialStateEntry_OnStoryLoaded); }
		public void UnregisterEvents() { UpgradeStateEntry.OnUpgradeTutorialIsReady -= new System.Action<Crashers.UI_Hideout_Upgrade>(Crashers_UpgradeStateEntry_OnUpgradeTutorialIsReady);
			UpgradeStateEntry.OnStoryLoaded -= new System.Action(Crashers_TutorialStateEntry_OnStoryLoaded); }
		


        
        
        
    }

}
