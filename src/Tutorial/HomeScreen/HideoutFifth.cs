/*
 * Steers the player from the hideout overview to the upgrade screen. A ready event starts a
 * coroutine that detaches the trigger, tries to mark the tutorial running, and either finishes the
 * tree or stores the UI and loads the story overlay. When the overlay is loaded, the hideout is
 * locked and the top bar disabled, while only Upgrade_BTN is unlocked and highlighted. An arrow
 * and a floating prompt are then shown. The tree finishes only when the upgrade state reports
 * ready, that is, after the player has followed the prompt; there is no continue click in this
 * tutorial.
 */
using UnityEngine;
using System.Collections;
using Foundation;

namespace Raltebex.Generated {
	public class HideoutFifth : CILRuntimeBase {
		
		public Crashers.HideoutStateEntry HideoutEntry;
		public Crashers.UI_Hideout_Overview HideoutUI;
		public Crashers.CanvasGroupData HideoutCanvas;
		
		public Crashers.StoryOverlay StoryUI;
		public Crashers.UI_Topbar TopbarUI;
		public Crashers.CanvasGroupData TopbarCanvas;
		
		public void Crashers_HideoutStateEntry_OnHideoutTutorialIsReady(Crashers.UI_Hideout_Overview obj) {
			HideoutFifth a = this;
			Foundation.TaskManager.StartRoutine((System.Collections.IEnumerator)a.Crashers_HideoutStateEntry_OnHideoutTutorialIsReady_Co(obj), "HideoutFifth.Crashers_HideoutStateEntry_OnHideoutTutorialIsReady");
		}
		
		public void Crashers_TutorialEntry_OnUpgradeStateIsReady(string obj) {
			// This handler detaches itself so that later visits to the upgrade state do not call
			// TreeFinished again.
			HideoutEntry.OnUpgradeStateIsReady -= new System.Action<string>(Crashers_TutorialEntry_OnUpgradeStateIsReady);
			HideoutEntry.TreeFinished();
		}
		
		public void Crashers_TutorialStateEntry_OnStoryLoaded() {
			Crashers.StoryOverlay a = HideoutEntry.StoryOverlay;
			StoryUI = a;
			// The top bar reference is read from the entry at load time, not at registration time.
			Crashers.UI_Topbar b = HideoutEntry.ActiveTopbarUI;
			TopbarUI = b;
			StoryUI.HideStoryOverlay();
			Crashers.CanvasGroupData c = HideoutEntry.LockScreen(HideoutUI);
			HideoutCanvas = c;
			HideoutEntry.DisableTopBar();
			// Unlocking one element after LockScreen leaves Upgrade_BTN as the only interactive
			// part of the locked hideout.
			Crashers.CanvasGroupData d = HideoutEntry.UnlockScreenElement("Upgrade_BTN", HideoutUI);
			HideoutEntry.HighlightScreenElement("Upgrade_BTN", HideoutUI);
			HideoutEntry.SetScreenElementAlpha("HighlightArrow_UPGRADES", HideoutUI, 1f);
			// This calls SetUnlock, not the SetPersistentUnlock used for the other intro flags in
			// these tutorials.
			HideoutEntry.SetUnlock(Crashers.UnlockId.CraftingIntroDone, UnlockState.UnlockedNew);
			StoryUI.ShowFloatingCTA("Crafting_3_CTA", new UnityEngine.Vector2(-305f, 200f), new UnityEngine.Vector2(600f, 100f));
			// Subscribing last means the tree can only finish after the lock, highlight and prompt
			// are all in place.
			HideoutEntry.OnUpgradeStateIsReady += new System.Action<string>(Crashers_TutorialEntry_OnUpgradeStateIsReady);
		}
		
		public void RegisterEvents() {
			
			HideoutEntry.OnHideoutTutorialIsReady += new System.Action<Crashers.UI_Hideout_Overview>( this.Crashers_HideoutStateEntry_OnHideoutTutorialIsReady);
			HideoutEntry.OnStoryLoaded += new System.Action( this.Crashers_TutorialStateEntry_OnStoryLoaded);
		}
		
		public void UnregisterEvents() {
			
			HideoutEntry.OnHideoutTutorialIsReady -= new System.Action<Crashers.UI_Hideout_Overview>( this.Crashers_HideoutStateEntry_OnHideoutTutorialIsReady);
			HideoutEntry.OnStoryLoaded -= new System.Action( this.Crashers_TutorialStateEntry_OnStoryLoaded);
		}
		
		private System.Collections.IEnumerator Crashers_HideoutStateEntry_OnHideoutTutorialIsReady_Co(Crashers.UI_Hideout_Overview obj) {
			// The trigger detaches before anything else, so a repeated ready event does nothing.
			HideoutEntry.OnHideoutTutorialIsReady -= new System.Action<Crashers.UI_Hideout_Overview>( this.Crashers_HideoutStateEntry_OnHideoutTutorialIsReady);
			string entryName = HideoutEntry.name;
			bool started = HideoutEntry.SetTutorialRunning(entryName);
			if (started)
			{
				HideoutUI = obj;
				yield return Foundation.TaskManager.StartRoutine(HideoutEntry.Co_LoadStoryOverlay(), "Crashers.TutorialStateEntry.Co_LoadStoryOverlay");
				yield break;
			}
			HideoutEntry.TreeFinished();
		}
	}
}
