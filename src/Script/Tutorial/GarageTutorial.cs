/*
 * Runs a two-line mentor dialogue over the garage screen, then records that the garage intro is
 * done. When the garage tutorial becomes ready, a coroutine detaches that trigger and asks
 * GarageEntry to mark the tutorial running under the entry's name. If that fails, the tree
 * finishes at once. Otherwise it stores the UI and starts loading the story overlay, and
 * OnStoryLoaded then locks the screen and shows the first line. Each continue click swaps in the
 * next handler, and the last one restores the screen and finishes the tree.
 */
using UnityEngine;
using System.Collections;
using Foundation;

namespace Raltebex.Generated {
	public class GarageTutorial : CILRuntimeBase {
		
		public Crashers.GarageStateEntry GarageEntry;
		public Crashers.UI_Garage GarageUI;
		public Crashers.UI_GarageSlot GarageSelectUI;
		/// <summary>
		/// Holds what LockScreen returned so the final step can hand the same object back to
		/// ResetCanvasElement.
		/// </summary>
		public Crashers.CanvasGroupData GaraqgeCanvas;
		
		public Crashers.StoryOverlay StoryUI;
		
		public void Crashers_GarageStateEntry_OnGarageTutorialIsReady(Crashers.UI_Garage garageUI) {
			GarageTutorial a = this;
			Foundation.TaskManager.StartRoutine((System.Collections.IEnumerator)a.Crashers_GarageStateEntry_OnGarageTutorialIsReady_Co(garageUI), "GarageTutorial.Crashers_GarageStateEntry_OnGarageTutorialIsReady");
		}
		
		public void Crashers_StoryOverlay_OnContinuClicked() {
			// Each continue handler removes itself before adding the next one, so one click
			// advances exactly one step. Without the removal, later clicks would replay this line.
			StoryUI.OnContinuClicked -= new System.Action(Crashers_StoryOverlay_OnContinuClicked);
			StoryUI.ShowCharacterLeft("Char_Cleaver", "Cleaver_Driver", "Garage_5_Mentor");
			StoryUI.OnContinuClicked += new System.Action(Crashers_StoryOverlay_OnContinuClicked_1);
		}
		
		public void Crashers_StoryOverlay_OnContinuClicked_1() {
			StoryUI.OnContinuClicked -= new System.Action(Crashers_StoryOverlay_OnContinuClicked_1);
			StoryUI.HideStoryOverlay();
			// An alpha of 1 makes the highlight arrow fully visible once the overlay is gone.
			GarageEntry.SetScreenElementAlpha("highlight_arrow", GarageUI, 1f);
			// The unlock is persisted before TreeFinished, so the intro is recorded even if
			// nothing follows the tree.
			GarageEntry.SetPersistentUnlock(Crashers.UnlockId.GarageIntroDone, UnlockState.UnlockedNew);
			GarageEntry.ResetCanvasElement(GaraqgeCanvas);
			GarageEntry.TreeFinished();
		}
		
		public void Crashers_TutorialStateEntry_OnStoryLoaded() {
			Crashers.StoryOverlay a = GarageEntry.StoryOverlay;
			StoryUI = a;
			// GarageUI was stored by the coroutine before the overlay load began. Without that,
			// this would lock a null screen.
			Crashers.CanvasGroupData b = GarageEntry.LockScreen(GarageUI);
			GaraqgeCanvas = b;
			StoryUI.ShowCharacterLeft("Char_Cleaver", "Cleaver_Driver", "Garage_4_Mentor");
			StoryUI.OnContinuClicked += new System.Action(Crashers_StoryOverlay_OnContinuClicked);
		}
		
		public void RegisterEvents() {
			
			GarageEntry.OnGarageTutorialIsReady += new Crashers.GarageStateEntry.GarageTutorialDelegate( this.Crashers_GarageStateEntry_OnGarageTutorialIsReady);
			GarageEntry.OnStoryLoaded += new System.Action( this.Crashers_TutorialStateEntry_OnStoryLoaded);
		}
		
		public void UnregisterEvents() {
			
			GarageEntry.OnGarageTutorialIsReady -= new Crashers.GarageStateEntry.GarageTutorialDelegate( this.Crashers_GarageStateEntry_OnGarageTutorialIsReady);
			GarageEntry.OnStoryLoaded -= new System.Action( this.Crashers_TutorialStateEntry_OnStoryLoaded);
		}
		
		private System.Collections.IEnumerator Crashers_GarageStateEntry_OnGarageTutorialIsReady_Co(Crashers.UI_Garage garageUI) {
			// The trigger detaches itself first, so a second ready event cannot start the tutorial
			// again.
			GarageEntry.OnGarageTutorialIsReady -= new Crashers.GarageStateEntry.GarageTutorialDelegate( this.Crashers_GarageStateEntry_OnGarageTutorialIsReady);
			string entryName = GarageEntry.name;
			bool started = GarageEntry.SetTutorialRunning(entryName);
			if (started)
			{
				GarageUI = garageUI;
				yield return Foundation.TaskManager.StartRoutine(GarageEntry.Co_LoadStoryOverlay(), "Crashers.TutorialStateEntry.Co_LoadStoryOverlay");
				// Because of the yield break, TreeFinished below runs only when SetTutorialRunning
				// returned false.
				yield break;
			}
			GarageEntry.TreeFinished();
		}
	}
}
