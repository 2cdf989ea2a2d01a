/*
 * Plays the opening hideout story. It first persists the four main unlocks and locks the overview.
 * It then runs a chain of boss and mentor lines and shows the current car. Finally it disables
 * pedestrians and starts a tutorial race directly. Each continue handler detaches itself and
 * attaches the next one. The handler suffixes do not follow the order of play, which is the
 * unsuffixed handler, then 3, 4, 1 and 2. Several steps log funnel events with image names. Two
 * steps run as coroutines so they can wait before acting, and the tree finishes right after the
 * race is started.
 */
using UnityEngine;
using System.Collections;
using Foundation;

namespace Raltebex.Generated {
	public class HideoutFirst : CILRuntimeBase {
		
		public Crashers.HideoutStateEntry HideoutStateEntry;
		public Crashers.StoryOverlay StoryOverlay;
		
		/// <summary>
		/// This is stored by the ready coroutine and later passed to LockScreen, so it must be set
		/// before the story overlay is loaded.
		/// </summary>
		private Crashers.UI_Hideout_Overview HideoutOverview;
		
		public void Crashers_StoryOverlay_OnContinuClicked() {
			
			StoryOverlay.OnContinuClicked -= new System.Action(Crashers_StoryOverlay_OnContinuClicked);
			// This is the second boss line. The next step is handler 3, not 1, because the
			// suffixes do not follow the order of play.
			StoryOverlay.ShowCharacterRight("Char_Eagle", "Eagle_Driver", "Intro_0B_Boss");
			StoryOverlay.OnContinuClicked += new System.Action(Crashers_StoryOverlay_OnContinuClicked_3);
		}
		
		public void Crashers_StoryOverlay_OnContinuClicked_1() {
			HideoutFirst a = this;
			Foundation.TaskManager.StartRoutine((System.Collections.IEnumerator)a.Crashers_StoryOverlay_OnContinuClicked_1_Co(), "HideoutFirst.Crashers_StoryOverlay_OnContinuClicked_1");
		}
		
		public void Crashers_HideoutStateEntry_OnHideoutTutorialIsReady(Crashers.UI_Hideout_Overview obj) {
			HideoutFirst a = this;
			Foundation.TaskManager.StartRoutine((System.Collections.IEnumerator)a.Crashers_HideoutStateEntry_OnHideoutTutorialIsReady_Co(obj), "HideoutFirst.Crashers_HideoutStateEntry_OnHideoutTutorialIsReady");
		}
		
		public void Crashers_StoryOverlay_OnContinuClicked_2() {
			HideoutFirst a = this;
			Foundation.TaskManager.StartRoutine((System.Collections.IEnumerator)a.Crashers_StoryOverlay_OnContinuClicked_2_Co(), "HideoutFirst.Crashers_StoryOverlay_OnContinuClicked_2");
		}
		
		public void Crashers_StoryOverlay_OnContinuClicked_3() {
			StoryOverlay.OnContinuClicked -= new System.Action(Crashers_StoryOverlay_OnContinuClicked_3);
			// Each funnel event is logged as the step it names begins, so the sequence of logged
			// names follows the progress through the dialogue.
			HideoutStateEntry.LogFunnelEvent("nuf", "md_intro.png");
			StoryOverlay.ShowCharacterLeft("Char_Cleaver", "Cleaver_Driver", "Intro_0_Mentor");
			StoryOverlay.OnContinuClicked += new System.Action(Crashers_StoryOverlay_OnContinuClicked_4);
		}
		
		public void Crashers_StoryOverlay_OnContinuClicked_4() {
			StoryOverlay.OnContinuClicked -= new System.Action(Crashers_StoryOverlay_OnContinuClicked_4);
			StoryOverlay.ShowCharacterLeft("Char_Cleaver", "Cleaver_Driver", "Intro_1_Mentor");
			// The chain now jumps back to handler 1, which is the coroutine that shows the car.
			StoryOverlay.OnContinuClicked += new System.Action(Crashers_StoryOverlay_OnContinuClicked_1);
		}
		
		public void Crashers_TutorialStateEntry_OnStoryLoaded() {
			Crashers.StoryOverlay a = HideoutStateEntry.StoryOverlay;
			StoryOverlay = a;
			// All four main unlocks are persisted before the first line appears, so they are
			// stored even if the player leaves during the dialogue.
			HideoutStateEntry.SetPersistentUnlock(Crashers.UnlockId.LightMainUnlocked, UnlockState.UnlockedNew);
			HideoutStateEntry.SetPersistentUnlock(Crashers.UnlockId.MiddleMainUnlocked, UnlockState.UnlockedNew);
			HideoutStateEntry.SetPersistentUnlock(Crashers.UnlockId.CruiserMainUnlocked, UnlockState.UnlockedNew);
			HideoutStateEntry.SetPersistentUnlock(Crashers.UnlockId.HeavyMainUnlocked, UnlockState.UnlockedNew);
			// The returned canvas is not kept here, so no later step in this class resets it.
			Crashers.CanvasGroupData b = HideoutStateEntry.LockScreen(HideoutOverview);
			HideoutStateEntry.LogFunnelEvent("nuf", "load_screen.png");
			StoryOverlay.ShowCharacterRight("Char_Eagle", "Eagle_Driver", "Intro_0_Boss");
			StoryOverlay.OnContinuClicked += new System.Action(Crashers_StoryOverlay_OnContinuClicked);
		}
		
		public void RegisterEvents() {
			
			HideoutStateEntry.OnHideoutTutorialIsReady += new System.Action<Crashers.UI_Hideout_Overview>( this.Crashers_HideoutStateEntry_OnHideoutTutorialIsReady);
			HideoutStateEntry.OnStoryLoaded += new System.Action( this.Crashers_TutorialStateEntry_OnStoryLoaded);
		}
		
		public void UnregisterEvents() {
			
			HideoutStateEntry.OnHideoutTutorialIsReady -= new System.Action<Crashers.UI_Hideout_Overview>( this.Crashers_HideoutStateEntry_OnHideoutTutorialIsReady);
			HideoutStateEntry.OnStoryLoaded -= new System.Action( this.Crashers_TutorialStateEntry_OnStoryLoaded);
		}
		
		private System.Collections.IEnumerator Crashers_StoryOverlay_OnContinuClicked_1_Co() {
			StoryOverlay.OnContinuClicked -= new System.Action(Crashers_StoryOverlay_OnContinuClicked_1);
			HideoutStateEntry.LogFunnelEvent("nuf", "vh_intro.png");
			StoryOverlay.HideStoryOverlay();
			// ShowCarAllowed is set as UnlockedOld, unlike the UnlockedNew used elsewhere, and it
			// is set just before ShowCurrentCar is called.
			HideoutStateEntry.SetPersistentUnlock(Crashers.UnlockId.ShowCarAllowed, UnlockState.UnlockedOld);
			HideoutStateEntry.ShowCurrentCar();
			StoryOverlay.ShowCharacterLeft("Char_Cleaver", "Cleaver_Driver", "Intro_2_Mentor");
			// The next continue handler is attached only after half a second. Clicks during that
			// wait do not advance the dialogue.
			yield return new UnityEngine.WaitForSeconds(0.5f);
			StoryOverlay.OnContinuClicked += new System.Action(Crashers_StoryOverlay_OnContinuClicked_2);
		}
		
		private System.Collections.IEnumerator Crashers_HideoutStateEntry_OnHideoutTutorialIsReady_Co(Crashers.UI_Hideout_Overview obj) {
			HideoutStateEntry.OnHideoutTutorialIsReady -= new System.Action<Crashers.UI_Hideout_Overview>( this.Crashers_HideoutStateEntry_OnHideoutTutorialIsReady);
			string entryName = HideoutStateEntry.name;
			bool started = HideoutStateEntry.SetTutorialRunning(entryName);
			if (started)
			{
				HideoutOverview = obj;
				yield return Foundation.TaskManager.StartRoutine(HideoutStateEntry.Co_LoadStoryOverlay(), "Crashers.TutorialStateEntry.Co_LoadStoryOverlay");
				yield break;
			}
			// Reached only if SetTutorialRunning returned false, because the success branch ends
			// with yield break.
			HideoutStateEntry.TreeFinished();
		}
		
		private System.Collections.IEnumerator Crashers_StoryOverlay_OnContinuClicked_2_Co() {
			StoryOverlay.OnContinuClicked -= new System.Action(Crashers_StoryOverlay_OnContinuClicked_2);
			HideoutStateEntry.LogFunnelEvent("nuf", "vh_borrow_car.png");
			StoryOverlay.HideStoryOverlay();
			HideoutStateEntry.DisablePedestrians();
			// After the overlay is hidden and pedestrians are disabled, a 0.1-second wait comes
			// before the race call.
			yield return new UnityEngine.WaitForSeconds(0.1f);
			// TreeFinished follows StartRaceDirectly in the same step, so the tree ends
			// immediately after the race request is made.
			HideoutStateEntry.StartRaceDirectly("Middle", "MainLocation", "Middle_Tutorial");
			HideoutStateEntry.TreeFinished();
		}
	}
}
