/*
 * Shows one loss hint on the results screen and then ends the tutorial tree. When ResultEntry
 * raises the ready event, a coroutine stores the results UI and loads the story overlay. Once the
 * story loads, the overlay is cached, and the first loss state that matches, checked in a fixed
 * order, picks an opening mentor line and its Continue handler. Each Continue handler detaches
 * itself, then either shows a follow-up line and attaches the next handler, or hides the overlay
 * and calls TreeFinished, so each chain is one or two lines long.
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
    /// ResultEntry must be set before RegisterEvents; StoryUI is assigned only in the story-loaded
    /// handler, which every Continue handler relies on.
    /// </summary>
    public class ResultsLossMessaging : CILRuntimeBase
    {
        [SpecialName]
        public Stack<int> jumpTargets;
        
        public ResultStateEntry ResultEntry;
        
        /// <summary>
        /// Stored by the ready coroutine before the overlay loads; the upgrade-button handler uses
        /// it to find its screen elements.
        /// </summary>
        public UI_Result ResultUI;
        
        public CanvasGroupData ResultCanvas;
        
        /// <summary>
        /// Must be set before the upgrade-button handler runs, as that handler detaches itself from
        /// this button.
        /// </summary>
        public HappyButton HappyUpgradeBtn;
        
        public StoryOverlay StoryUI;
        
        /// <summary>
        /// Starts the coroutine so the overlay load can be awaited.
        /// </summary>
        public void Crashers_ResultStateEntry_OnResultTutorialIsReady(UI_Result obj)
        {
            ResultsLossMessaging a = this;
            TaskManager.StartRoutine(a.Crashers_ResultStateEntry_OnResultTutorialIsReady_Co(obj), "ResultsLossMessaging.Crashers_ResultStateEntry_OnResultTutorialIsReady");
        }

        private IEnumerator Crashers_ResultStateEntry_OnResultTutorialIsReady_Co(UI_Result obj)
        {
            YieldInstruction varr1;
            // Detaches first so a repeated ready event does not start a second overlay load.
            ResultEntry.OnResultTutorialIsReady -= new System.Action<UI_Result>(Crashers_ResultStateEntry_OnResultTutorialIsReady);
            ResultUI = obj;
            varr1 = TaskManager.StartRoutine(ResultEntry.Co_LoadStoryOverlay(), "Crashers.TutorialStateEntry.Co_LoadStoryOverlay");
            yield return varr1;
        }
        
        /// <summary>
        /// Ends the missed-launch hint, Winhint_1, after one line.
        /// </summary>
        public void Crashers_StoryOverlay_OnContinuClicked()
        {
            StoryUI.OnContinuClicked -= new System.Action(Crashers_StoryOverlay_OnContinuClicked);
            StoryUI.HideStoryOverlay();
            ResultEntry.TreeFinished();
        }

        /// <summary>
        /// Second step of the missed-gear-shift chain: after Winhint_2, shows Winhint_7 and hands
        /// the next Continue to the _6 handler.
        /// </summary>
        public void Crashers_StoryOverlay_OnContinuClicked_1()
        {
            StoryUI.OnContinuClicked -= new System.Action(Crashers_StoryOverlay_OnContinuClicked_1);
            StoryUI.ShowCharacterLeft("Char_Cleaver", "Cleaver_Driver", "Winhint_7_Mentor");
            StoryUI.OnContinuClicked += new System.Action(Crashers_StoryOverlay_OnContinuClicked_6);
        }

        /// <summary>
        /// Clears the upgrade highlight once the button is pressed: the arrow's alpha goes to 0 and
        /// the highlight graphic is disabled. It detaches first so it runs once per subscription.
        /// </summary>
        public void Happy_UI_HappyButton_OnButtonClicked()
        {
            HappyUpgradeBtn.OnButtonClicked -= new System.Action(Happy_UI_HappyButton_OnButtonClicked);
            ResultEntry.SetScreenElementAlpha("HighlightArrow_UPGRADES", ResultUI, 0f);
            Graphic varr1 = ResultEntry.GetScreenElementById("Highlight_Upgrade_BTN", ResultUI);
            ResultEntry.DisableCanvasObject(varr1);
        }

        /// <summary>
        /// Ends the upgrade chain after Winhint_8, which is reached from the _7 handler.
        /// </summary>
        public void Crashers_StoryOverlay_OnContinuClicked_2()
        {
            StoryUI.OnContinuClicked -= new System.Action(Crashers_StoryOverlay_OnContinuClicked_2);
            StoryUI.HideStoryOverlay();
            ResultEntry.TreeFinished();
        }

        /// <summary>
        /// Ends the Impossible hint, Winhint_4, after one line.
        /// </summary>
        public void Crashers_StoryOverlay_OnContinuClicked_3()
        {
            StoryUI.OnContinuClicked -= new System.Action(Crashers_StoryOverlay_OnContinuClicked_3);
            StoryUI.HideStoryOverlay();
            ResultEntry.TreeFinished();
        }

        /// <summary>
        /// Second line of the Multiple chain: after Winhint_5, shows Winhint_6 and hands off to the
        /// _5 handler.
        /// </summary>
        public void Crashers_StoryOverlay_OnContinuClicked_4()
        {
            StoryUI.OnContinuClicked -= new System.Action(Crashers_StoryOverlay_OnContinuClicked_4);
            StoryUI.ShowCharacterLeft("Char_Cleaver", "Cleaver_Driver", "Winhint_6_Mentor");
            StoryUI.OnContinuClicked += new System.Action(Crashers_StoryOverlay_OnContinuClicked_5);
        }

        /// <summary>
        /// Ends the Multiple chain after Winhint_6.
        /// </summary>
        public void Crashers_StoryOverlay_OnContinuClicked_5()
        {
            StoryUI.OnContinuClicked -= new System.Action(Crashers_StoryOverlay_OnContinuClicked_5);
            StoryUI.HideStoryOverlay();
            ResultEntry.TreeFinished();
        }

        /// <summary>
        /// Ends the missed-gear-shift chain after Winhint_7.
        /// </summary>
        public void Crashers_StoryOverlay_OnContinuClicked_6()
        {
            StoryUI.OnContinuClicked -= new System.Action(Crashers_StoryOverlay_OnContinuClicked_6);
            StoryUI.HideStoryOverlay();
            ResultEntry.TreeFinished();
        }

        /// <summary>
        /// Second line of the ImpossibleWithoutUpgrading chain: after Winhint_3, shows Winhint_8
        /// and hands off to the _2 handler.
        /// </summary>
        public void Crashers_StoryOverlay_OnContinuClicked_7()
        {
            StoryUI.OnContinuClicked -= new System.Action(Crashers_StoryOverlay_OnContinuClicked_7);
            StoryUI.ShowCharacterLeft("Char_Cleaver", "Cleaver_Driver", "Winhint_8_Mentor");
            StoryUI.OnContinuClicked += new System.Action(Crashers_StoryOverlay_OnContinuClicked_2);
        }

        public void Crashers_TutorialStateEntry_OnStoryLoaded()
        {
            StoryOverlay a = ResultEntry.StoryOverlay;
            StoryUI = a;
            // Hides any overlay left showing before a hint is chosen.
            StoryUI.HideStoryOverlay();
            // The checks run in this order, and each match returns, so only one Continue handler
            // is ever attached. For example, if both MissedLaunch and Multiple hold, only
            // Winhint_1 is shown.
            bool varr1 = ResultEntry.IsLossMessagingState(Crashers.LossMessagingState.MissedLaunch);
            if (varr1)
            {
                StoryUI.ShowCharacterLeft("Char_Cleaver", "Cleaver_Driver", "Winhint_1_Mentor");
                StoryUI.OnContinuClicked += new System.Action(Crashers_StoryOverlay_OnContinuClicked);
                return;
            }
            bool varr2 = ResultEntry.IsLossMessagingState(Crashers.LossMessagingState.MissedGearShifts);
            if (varr2)
            {
                StoryUI.ShowCharacterLeft("Char_Cleaver", "Cleaver_Driver", "Winhint_2_Mentor");
                StoryUI.OnContinuClicked += new System.Action(Crashers_StoryOverlay_OnContinuClicked_1);
                return;
            }
            bool varr3 = ResultEntry.IsLossMessagingState(Crashers.LossMessagingState.ImpossibleWithoutUpgrading);
            if (varr3)
            {
                StoryUI.ShowCharacterLeft("Char_Cleaver", "Cleaver_Driver", "Winhint_3_Mentor");
                StoryUI.OnContinuClicked += new System.Action(Crashers_StoryOverlay_OnContinuClicked_7);
                return;
            }
            bool varr4 = ResultEntry.IsLossMessagingState(Crashers.LossMessagingState.Impossible);
            if (varr4)
            {
                StoryUI.ShowCharacterLeft("Char_Cleaver", "Cleaver_Driver", "Winhint_4_Mentor");
                StoryUI.OnContinuClicked += new System.Action(Crashers_StoryOverlay_OnContinuClicked_3);
                return;
            }
            bool varr5 = ResultEntry.IsLossMessagingState(Crashers.LossMessagingState.Multiple);
            if (varr5)
            {
                StoryUI.ShowCharacterLeft("Char_Cleaver", "Cleaver_Driver", "Winhint_5_Mentor");
                StoryUI.OnContinuClicked += new System.Action(Crashers_StoryOverlay_OnContinuClicked_4);
                return;
            }
            // No state matched, so no line is shown and the tree finishes at once.
            Selrania.Utils.Forward();
            ResultEntry.TreeFinished();
        }
        
        /// <summary>
        /// Attaches only the two entry handlers; the Continue handlers are attached step by step.
        /// </summary>
        public void RegisterEvents()
        {
            ResultEntry.OnResultTutorialIsReady += new System.Action<UI_Result>(Crashers_ResultStateEntry_OnResultTutorialIsReady);
            ResultEntry.OnStoryLoaded += new System.Action(Crashers_TutorialStateEntry_OnStoryLoaded);
        }
        
        /// <summary>
        /// Removes the two entry handlers only; a Continue handler still waiting stays attached.
        /// </summary>
        public void UnregisterEvents()
        {
            ResultEntry.OnResultTutorialIsReady -= new System.Action<UI_Result>(Crashers_ResultStateEntry_OnResultTutorialIsReady);
            ResultEntry.OnStoryLoaded -= new System.Action(Crashers_TutorialStateEntry_OnStoryLoaded);
        }
        
        public ResultsLossMessaging()
        {
            this.jumpTargets = new Stack<int>();
        }
    }
}
