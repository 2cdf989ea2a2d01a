/*
 * Runs a short results-screen reminder that steers the player to the upgrade button. The ready
 * coroutine stores the results UI, marks ResultsUpgradeReminderDone as Locked and loads the story
 * overlay; the story-loaded handler then locks the results screen and shows the first mentor line.
 * Two Continue presses later, the hideout, upgrade and continue buttons are unlocked, the upgrade
 * button is highlighted with its arrow shown, the reminder is marked UnlockedNew and the tree
 * finishes. The flag is set to Locked at the start and to UnlockedNew only at the last step, so a
 * run that stops partway leaves it Locked.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.UI;
using Crashers;
using Selrania;
using Foundation;
using Happy.UI;

namespace Raltebex.Generated
{
    /// <summary>
    /// ResultEntry must be set before RegisterEvents; the handlers fill in ResultUI, StoryUI and
    /// ResultCanvas in order.
    /// </summary>
    public class ResultsUpgradeReminder : CILRuntimeBase
    {
        [SpecialName]
        public Stack<int> jumpTargets;
        
        public Crashers.StoryOverlay StoryUI;
        
        public HappyButton UpgradeMaterialButton;
        
        public UIPopupTradeMaterialDialog UI_Crafting;
        
        public HappyButton ConfirmCraftingButton;
        
        public CanvasGroupData CraftingCanvas;
        
        public ResultStateEntry ResultEntry;
        
        /// <summary>
        /// Set by the ready coroutine before the overlay load, so it is available when the
        /// story-loaded handler locks this screen.
        /// </summary>
        public UI_Result ResultUI;
        
        /// <summary>
        /// Holds the value returned by LockScreen in the story-loaded handler.
        /// </summary>
        public CanvasGroupData ResultCanvas;

        public HappyButton HideoutButton;

        public void Crashers_ResultStateEntry_OnResultTutorialIsReady(UI_Result obj)
        {
            ResultsUpgradeReminder a = this;
            TaskManager.StartRoutine(a.Crashers_ResultStateEntry_OnResultTutorialIsReady_Co(obj), "ResultsUpgradeReminder.Crashers_ResultStateEntry_OnResultTutorialIsReady");
        }

        private IEnumerator Crashers_ResultStateEntry_OnResultTutorialIsReady_Co(UI_Result obj)
        {
            YieldInstruction varr1;
            // Detaches first so a repeated ready event cannot start a second load or reset the
            // flag again.
            ResultEntry.OnResultTutorialIsReady -= new System.Action<UI_Result>(Crashers_ResultStateEntry_OnResultTutorialIsReady);
            ResultUI = obj;
            ResultEntry.SetPersistentUnlock(UnlockId.ResultsUpgradeReminderDone, UnlockState.Locked);
            varr1 = TaskManager.StartRoutine(ResultEntry.Co_LoadStoryOverlay(), "Crashers.TutorialStateEntry.Co_LoadStoryOverlay");
            yield return varr1;
        }
        
        /// <summary>
        /// Shows the second mentor line and chains the final step.
        /// </summary>
        public void Crashers_StoryOverlay_OnContinuClicked()
        {
            StoryUI.OnContinuClicked -= new System.Action(Crashers_StoryOverlay_OnContinuClicked);
            StoryUI.ShowCharacterLeft("Char_Cleaver", "Cleaver_Driver", "ResultsUpgradeReminder_2_Mentor");
            StoryUI.OnContinuClicked += new System.Action(Crashers_StoryOverlay_OnContinuClicked_1);
        }

        public void Crashers_StoryOverlay_OnContinuClicked_1()
        {
            StoryUI.OnContinuClicked -= new System.Action(Crashers_StoryOverlay_OnContinuClicked_1);
            // Unlocks the three buttons before the overlay closes, then highlights Upgrade_BTN,
            // shows its arrow at full alpha and removes any highlight from Continue_BTN, so only
            // the upgrade path is marked.
            CanvasGroupData varr1 = ResultEntry.UnlockScreenElement("Hideout_BTN", ResultUI);
            CanvasGroupData varr2 = ResultEntry.UnlockScreenElement("Upgrade_BTN", ResultUI);
            CanvasGroupData varr3 = ResultEntry.UnlockScreenElement("Continue_BTN", ResultUI);
            ResultEntry.HighlightScreenElement("Upgrade_BTN", ResultUI);
            ResultEntry.SetScreenElementAlpha("HighlightArrow_UPGRADES", ResultUI, 1f);
            ResultEntry.UnHighlightScreenElement("Continue_BTN", ResultUI);
            StoryUI.HideStoryOverlay();
            // Written only here, after both lines have been read, replacing the Locked value set
            // when the tutorial became ready.
            ResultEntry.SetPersistentUnlock(UnlockId.ResultsUpgradeReminderDone, UnlockState.UnlockedNew);
            ResultEntry.TreeFinished();
        }

        public void Crashers_TutorialStateEntry_OnStoryLoaded()
        {
            StoryOverlay a = ResultEntry.StoryOverlay;
            StoryUI = a;
            StoryUI.HideStoryOverlay();
            // Locks the whole results screen while the mentor talks; the final step unlocks the
            // three buttons again. This relies on ResultUI, which the ready coroutine set earlier.
            CanvasGroupData varr1 = ResultEntry.LockScreen(ResultUI);
            ResultCanvas = varr1;
            StoryUI.ShowCharacterLeft("Char_Cleaver", "Cleaver_Driver", "ResultsUpgradeReminder_1_Mentor");
            StoryUI.OnContinuClicked += new System.Action(Crashers_StoryOverlay_OnContinuClicked);
        }
        
        /// <summary>
        /// Attaches only the two entry handlers; the Continue handlers are attached step by step.
        /// </summary>
        public void RegisterEvents()
        {
            ResultEntry.OnResultTutorialIsReady += new System.Action<UI_Result>(Crashers_ResultStateEntry_OnResultTutorialIsReady);
            ResultEntry.OnStoryLoaded += new System.Action(Crashers_TutorialStateEntry_OnStoryLoaded);
        }
        
        public void UnregisterEvents()
        {
            ResultEntry.OnResultTutorialIsReady -= new System.Action<UI_Result>(Crashers_ResultStateEntry_OnResultTutorialIsReady);
            ResultEntry.OnStoryLoaded -= new System.Action(Crashers_TutorialStateEntry_OnStoryLoaded);
        }
        
        public ResultsUpgradeReminder()
        {
            this.jumpTargets = new Stack<int>();
        }
    }
}
