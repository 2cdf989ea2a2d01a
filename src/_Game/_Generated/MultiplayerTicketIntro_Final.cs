/*
 * Runs a one-time arena intro that shows a mentor story over a locked arena screen, but only when
 * the player has exactly zero arena tickets. SubscribeEvents must run first. The tutorial-ready
 * handler claims the tutorial and waits for the arena overview. A coroutine then checks the ticket
 * count and either loads the story overlay or finishes the tree. The overlay load raises
 * OnStoryLoaded, which locks the screen and waits for the continue click that records the unlock
 * and ends the tree.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Raltebex.Generated {
    public class MultiplayerTicketIntro : CILRuntimeBase {
        [System.Runtime.CompilerServices.SpecialName]
        public System.Collections.Generic.Stack<int> ExecutionStack;

        public Crashers.ArenaStateEntry ArenaEntry;

        Crashers.UI_Arena ArenaUI;

        Crashers.CanvasGroupData ArenaCanvas;

        Crashers.UI_Topbar TopbarUI;

        Crashers.CanvasGroupData TopbarCanvas;

        Crashers.StoryOverlay StoryUI;

        public void Crashers_ArenaStateEntry_OnArenaTutorialIsReady(Crashers.UI_Arena obj) {
            // Removing itself first makes this a one-shot handler. A newly built delegate removes
            // the earlier one because delegate equality compares target and method.
            this.ArenaEntry.OnArenaTutorialIsReady -= new System.Action<Crashers.UI_Arena>(this.Crashers_ArenaStateEntry_OnArenaTutorialIsReady);
            string tutorialIdString = this.ArenaEntry.name;
            // The entry's name serves as the tutorial id. If SetTutorialRunning returns false, the
            // tree ends at once and no UI is touched.
            bool isRunning = this.ArenaEntry.SetTutorialRunning(tutorialIdString);
            if (isRunning) {
                // Kept because the story-loaded step locks this screen later.
                this.ArenaUI = obj;
                this.ArenaEntry.OnArenaOverviewIsReady += new System.Action(this.Crashers_ArenaStateEntry_OnArenaOverviewIsReady);
            } else {
                this.ArenaEntry.TreeFinished();
            }
        }

        public void Crashers_ArenaStateEntry_OnArenaOverviewIsReady() {
            MultiplayerTicketIntro self = this;
            // The check runs as a coroutine through TaskManager so it can wait on the overlay
            // load.
            Foundation.TaskManager.StartRoutine(self.Crashers_ArenaStateEntry_OnArenaOverviewIsReady_Co(), "MultiplayerTicketIntro.Crashers_ArenaStateEntry_OnArenaOverviewIsReady");
        }

        public void Crashers_StoryOverlay_OnContinuClicked() {
            // Dropping the handler first stops a second click from recording the unlock or
            // finishing the tree twice.
            this.StoryUI.OnContinuClicked -= new System.Action(this.Crashers_StoryOverlay_OnContinuClicked);
            this.ArenaEntry.SetPersistentUnlock(Crashers.UnlockId.MultiplayerTicketIntroDone, UnlockState.UnlockedNew);
            this.StoryUI.HideStoryOverlay();
            // Undoes the lock using the canvas data that LockScreen returned in the story-loaded
            // step.
            this.ArenaEntry.ResetCanvasElement(this.ArenaCanvas);
            this.ArenaEntry.TreeFinished();
        }

        public void Crashers_TutorialStateEntry_OnStoryLoaded() {
            Crashers.StoryOverlay story = this.ArenaEntry.StoryOverlay;
            this.StoryUI = story;
            // This needs ArenaUI, which is set by the tutorial-ready handler.
            Crashers.CanvasGroupData canvasArena = this.ArenaEntry.LockScreen(this.ArenaUI);
            this.ArenaCanvas = canvasArena;
            this.ArenaEntry.DisableTopBar();
            this.StoryUI.ShowCharacterLeft("Char_Cleaver", "Cleaver_Driver", "Multiplayer_3_Mentor");
            this.StoryUI.OnContinuClicked += new System.Action(this.Crashers_StoryOverlay_OnContinuClicked);
        }

        public void SubscribeEvents() {
            this.ArenaEntry.OnArenaTutorialIsReady += new System.Action<Crashers.UI_Arena>(this.Crashers_ArenaStateEntry_OnArenaTutorialIsReady);
            this.ArenaEntry.OnStoryLoaded += new System.Action(this.Crashers_TutorialStateEntry_OnStoryLoaded);
        }

        public void UnsubscribeEvents() {
            this.ArenaEntry.OnArenaTutorialIsReady -= new System.Action<Crashers.UI_Arena>(this.Crashers_ArenaStateEntry_OnArenaTutorialIsReady);
            this.ArenaEntry.OnStoryLoaded -= new System.Action(this.Crashers_TutorialStateEntry_OnStoryLoaded);
        }

        IEnumerator Crashers_ArenaStateEntry_OnArenaOverviewIsReady_Co() {
            this.ArenaEntry.OnArenaOverviewIsReady -= new System.Action(this.Crashers_ArenaStateEntry_OnArenaOverviewIsReady);
            LogFunctions.FeedbackLog("Arena ready", LogFunctions.LogType.Warning);
            int tickets = this.ArenaEntry.GetUserArenaTicketAmount();
            LogFunctions.FeedbackLog("Tickets calculated", LogFunctions.LogType.Warning);
            // Only a count of exactly 0 shows the intro. Any other count goes straight to
            // TreeFinished below.
            bool ticketsAreZero = FractionStandardLibrary.Equal_Int(tickets, 0);
            if (ticketsAreZero) {
                UnityEngine.YieldInstruction instruction = Foundation.TaskManager.StartRoutine(this.ArenaEntry.Co_LoadStoryOverlay(), "Crashers.TutorialStateEntry.Co_LoadStoryOverlay");
                yield return instruction;
                // yield break keeps TreeFinished from running here. In the zero-ticket case the
                // tree ends from the continue click instead.
                yield break;
            }
            this.ArenaEntry.TreeFinished();
        }

        public MultiplayerTicketIntro() {
            this.ExecutionStack = new System.Collections.Generic.Stack<int>();
        }
    }
}
