/*
 * Shows one mentor line over the daily bonus screen and records that the daily bonus intro is
 * done. A ready event starts a coroutine that detaches the trigger, tries to mark the tutorial
 * running, and either finishes the tree immediately or stores the UI and loads the story overlay.
 * When the overlay is loaded, the screen is locked and the line is shown. A single continue click
 * then resets the locked canvas, persists DailyBonusIntroDone, hides the overlay and finishes the
 * tree.
 */
using UnityEngine;
using System.Collections;
using Foundation;

namespace Raltebex.Generated {
	public class HideoutDailyBonus : CILRuntimeBase {
		
		private Crashers.StoryOverlay StoryUI;
		private Crashers.UI_DailyBonus DailyBonusUI;
		
		public Crashers.DailyBonusEntry DailyBonusEntry;
		/// <summary>
		/// Holds the object LockScreen returned, so the continue handler can pass it to
		/// ResetCanvasElement.
		/// </summary>
		private Crashers.CanvasGroupData DailyBonusCanvas;
		
		public void Crashers_StoryOverlay_OnContinuClicked() {
			// The handler detaches itself so that further clicks on the overlay do not rerun the
			// closing steps.
			StoryUI.OnContinuClicked -= new System.Action(Crashers_StoryOverlay_OnContinuClicked);
			DailyBonusEntry.ResetCanvasElement(DailyBonusCanvas);
			DailyBonusEntry.SetPersistentUnlock(Crashers.UnlockId.DailyBonusIntroDone, UnlockState.UnlockedNew);
			StoryUI.HideStoryOverlay();
			DailyBonusEntry.TreeFinished();
		}
		
		public void Crashers_DailyBonusEntry_OnDailyBonusTutorialIsReady(Crashers.UI_DailyBonus obj) {
			HideoutDailyBonus a = this;
			Foundation.TaskManager.StartRoutine((System.Collections.IEnumerator)a.Crashers_DailyBonusEntry_OnDailyBonusTutorialIsReady_Co(obj), "HideoutDailyBonus.Crashers_DailyBonusEntry_OnDailyBonusTutorialIsReady");
		}
		
		public void Crashers_TutorialStateEntry_OnStoryLoaded() {
			Crashers.StoryOverlay a = DailyBonusEntry.StoryOverlay;
			StoryUI = a;
			// The overlay is hidden before the screen is locked and the new line is shown, so the
			// dialogue starts from a cleared overlay.
			StoryUI.HideStoryOverlay();
			Crashers.CanvasGroupData b = DailyBonusEntry.LockScreen(DailyBonusUI);
			DailyBonusCanvas = b;
			StoryUI.ShowCharacterLeft("Char_Cleaver", "Cleaver_Driver", "DailyBonus_1_Mentor");
			StoryUI.OnContinuClicked += new System.Action(Crashers_StoryOverlay_OnContinuClicked);
		}
		
		public void RegisterEvents() {
			
			DailyBonusEntry.OnDailyBonusTutorialIsReady += new System.Action<Crashers.UI_DailyBonus>( this.Crashers_DailyBonusEntry_OnDailyBonusTutorialIsReady);
			DailyBonusEntry.OnStoryLoaded += new System.Action( this.Crashers_TutorialStateEntry_OnStoryLoaded);
		}
		
		public void UnregisterEvents() {
			
			DailyBonusEntry.OnDailyBonusTutorialIsReady -= new System.Action<Crashers.UI_DailyBonus>( this.Crashers_DailyBonusEntry_OnDailyBonusTutorialIsReady);
			DailyBonusEntry.OnStoryLoaded -= new System.Action( this.Crashers_TutorialStateEntry_OnStoryLoaded);
		}
		
		private System.Collections.IEnumerator Crashers_DailyBonusEntry_OnDailyBonusTutorialIsReady_Co(Crashers.UI_DailyBonus obj) {
			// Detaching here makes the trigger fire at most once per registration.
			DailyBonusEntry.OnDailyBonusTutorialIsReady -= new System.Action<Crashers.UI_DailyBonus>( this.Crashers_DailyBonusEntry_OnDailyBonusTutorialIsReady);
			string entryName = DailyBonusEntry.name;
			bool started = DailyBonusEntry.SetTutorialRunning(entryName);
			if (started)
			{
				DailyBonusUI = obj;
				// Logged only on the branch where the tutorial was successfully marked running.
				LogFunctions.FeedbackLog("Daily Bonus Initialized", LogFunctions.LogType.Warning);
				yield return Foundation.TaskManager.StartRoutine(DailyBonusEntry.Co_LoadStoryOverlay(), "Crashers.TutorialStateEntry.Co_LoadStoryOverlay");
				yield break;
			}
			// Reached only when SetTutorialRunning returned false, because the success branch ends
			// with yield break.
			DailyBonusEntry.TreeFinished();
		}
	}
}
