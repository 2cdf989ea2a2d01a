/*
 * Runs a one-shot tutorial on the result screen that leads the player to the upgrade button.
 * RegisterEvents hooks the entry's ready and story-loaded events. The ready event starts a
 * coroutine that claims the tutorial, marks the intro as done and loads the story overlay. The
 * story-loaded event locks the screen and shows a mentor line. Each handler removes itself before
 * attaching the next, so continue and button clicks advance the steps one at a time until
 * TreeFinished is called.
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
    public class CraftingIntro : CILRuntimeBase
    {
        public Stack<int> StateStack = new Stack<int>();
        
        
        //VARIABLES
        public Crashers.ResultStateEntry ResultEntry;
        /// <summary>
        /// Result screen handed over by the ready event; every element lookup, unlock, highlight
        /// and lock below is resolved against it.
        /// </summary>
        public Crashers.UI_Result ResultUI;
        public Crashers.CanvasGroupData ResultCanvas;
        /// <summary>
        /// Upgrade button found in the dialogue step, kept in a field so the click handler can
        /// detach itself from the same instance.
        /// </summary>
        public Happy.UI.HappyButton HappyUpgradeBtn;
        internal StoryOverlay StoryUI;
        
        public void Crashers_ResultStateEntry_OnResultTutorialIsReady(Crashers.UI_Result obj)
        {
            TaskManager.StartRoutine(Crashers_ResultStateEntry_OnResultTutorialIsReady_Co(obj), "CraftingIntro.Crashers_ResultStateEntry_OnResultTutorialIsReady");
        }

        public void Crashers_StoryOverlay_OnContinuClicked() { StoryUI.OnContinuClicked -= new System.Action(Crashers_StoryOverlay_OnContinuClicked); 
            ResultEntry.LogFunnelEvent("nuf", "vh_oiled_nuts.png");
            StoryUI.ShowCharacterLeft("Char_Cleaver", "Cleaver_Driver", "Crafting_2_Mentor");
            StoryUI.OnContinuClicked += new System.Action(Crashers_StoryOverlay_OnContinuClicked_1);
        }
        
        /// <summary>
        /// Continue step reached from the story-loaded handler: opens the upgrade button for the
        /// player and waits for a tap on it.
        /// </summary>
        public void Crashers_StoryOverlay_OnContinuClicked_1() { StoryUI.OnContinuClicked -= new System.Action(Crashers_StoryOverlay_OnContinuClicked_1); 
            ResultEntry.LogFunnelEvent("nuf", "vh_enhance_virility.png");
            CanvasGroupData _14e72f6f98024dea8ae57dc0333164b5 = ResultEntry.UnlockScreenElement("Upgrade_BTN", ResultUI);
            ResultEntry.HighlightScreenElement("Upgrade_BTN", ResultUI);
            ResultEntry.SetScreenElementAlpha("HighlightArrow_UPGRADES", ResultUI, 1f);
            // The dialogue is hidden before the floating call-to-action appears, so the prompt and
            // the highlighted button are what remain on screen.
            StoryUI.HideStoryOverlay();
            StoryUI.ShowFloatingCTA("Crafting_3_CTA", new Vector2(150f, 200f), new Vector2(600f, 100f));
            HappyButton _3959fbe16d6148239e9b184fe4c44799 = ResultEntry.GetButtonById("Upgrade_BTN", ResultUI);
            HappyUpgradeBtn = _3959fbe16d6148239e9b184fe4c44799;
            
            // Only a valid button gets the click handler; otherwise the method returns with no
            // further handler attached.
            bool d5cb93c0a3a047bb8abd7fb5f1871f77 = Utils.IsObjectValid(_3959fbe16d6148239e9b184fe4c44799);
            
            if (d5cb93c0a3a047bb8abd7fb5f1871f77)
            {
                HappyUpgradeBtn.OnButtonClicked += new System.Action(Happy_UI_HappyButton_OnButtonClicked);
                return;
            }
        }
        
        /// <summary>
        /// Final step: hides the arrow, disables the Highlight_Upgrade_BTN graphic and ends the
        /// tree.
        /// </summary>
        public void Happy_UI_HappyButton_OnButtonClicked() { HappyUpgradeBtn.OnButtonClicked -= new System.Action(Happy_UI_HappyButton_OnButtonClicked); 
            ResultEntry.LogFunnelEvent("nuf", "tap_upgrade_carma.png");
            ResultEntry.SetScreenElementAlpha("HighlightArrow_UPGRADES", ResultUI, 0f);
            Graphic _7d53deccbd344ab8945c90e4e1194f1b = ResultEntry.GetScreenElementById("Highlight_Upgrade_BTN", ResultUI);
            ResultEntry.DisableCanvasObject(_7d53deccbd344ab8945c90e4e1194f1b);
            ResultEntry.TreeFinished();
        }


		
		public void Crashers_TutorialStateEntry_OnStoryLoaded() 
		{
				StoryOverlay _08cca0c8cecc46eeae23c04c73a0621f = ResultEntry.StoryOverlay;
				StoryUI = _08cca0c8cecc46eeae23c04c73a0621f;
				StoryUI.HideStoryOverlay();
				// The lock result is kept in ResultCanvas; the screen stays locked while only
				// Upgrade_BTN is unlocked in the next step.
				CanvasGroupData _fbab1ff9e1dd4b2fad5f1d7d9382758d = ResultEntry.LockScreen(ResultUI);
				ResultCanvas = _fbab1ff9e1dd4b2fad5f1d7d9382758d;
				StoryUI.ShowCharacterLeft("Char_Cleaver", "Cleaver_Driver", "Crafting_2_Mentor");
				// Goes straight to the _1 step, which unlocks and highlights the upgrade button
				// after the player continues.
				StoryUI.OnContinuClicked += new System.Action(Crashers_StoryOverlay_OnContinuClicked_1);
		}
		
		



        private IEnumerator Crashers_ResultStateEntry_OnResultTutorialIsReady_Co(Crashers.UI_Result obj)
        {
            // Unsubscribing first means a repeated ready event cannot start the tutorial twice.
            ResultEntry.OnResultTutorialIsReady -= new System.Action<Crashers.UI_Result>(Crashers_ResultStateEntry_OnResultTutorialIsReady);
            string _cda6e7404a9f465eaf9454e296fafbb2 = ResultEntry.name;
            bool _3924b1f74ed847c69849cfe277c7636b = ResultEntry.SetTutorialRunning(_cda6e7404a9f465eaf9454e296fafbb2);
            
            // When SetTutorialRunning returns false, the tree ends at once and no overlay is
            // loaded.
            if (_3924b1f74ed847c69849cfe277c7636b)
            {
                ResultUI = obj;
                // The intro is recorded as done as soon as it starts, before any dialogue and
                // before the button is tapped.
                ResultEntry.SetPersistentUnlock(UnlockId.CraftingIntroDone, UnlockState.UnlockedNew);
                // Yields until the overlay coroutine completes; the dialogue itself begins in the
                // OnStoryLoaded handler.
                yield return TaskManager.StartRoutine(ResultEntry.Co_LoadStoryOverlay(), "Crashers.TutorialStateEntry.Co_LoadStoryOverlay");
                yield break;
            }
            
            ResultEntry.TreeFinished();
            yield break;
        }

        /// <summary>
        /// Call this before the entry raises its events. UnregisterEvents can remove the same
        /// handlers because delegates built from the same method and target compare equal.
        /// </summary>
        public void RegisterEvents() { ResultEntry.OnResultTutorialIsReady += new System.Action<Crashers.UI_Result>(Crashers_ResultStateEntry_OnResultTutorialIsReady);
			ResultEntry.OnStoryLoaded += new System.Action(Crashers_TutorialStateEntry_OnStoryLoaded); }
		public void UnregisterEvents() { ResultEntry.OnResultTutorialIsReady -= new System.Action<Crashers.UI_Result>(Crashers_ResultStateEntry_OnResultTutorialIsReady);
			ResultEntry.OnStoryLoaded -= new System.Action(Crashers_TutorialStateEntry_OnStoryLoaded); }
		


        
        
        
    }

}
