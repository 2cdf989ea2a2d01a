/*
 * Four tutorial flows for the car dealer and the hideout. Each one is a chain of event handlers on
 * a state entry object. RegisterTransitions subscribes to the entry's tutorial-ready and
 * story-loaded events. Each handler then removes itself and subscribes the next step, and the
 * chain ends with TreeFinished on the entry. The ready step claims the tutorial with
 * SetTutorialRunning under the entry's name, keeps the UI reference it was handed and waits on
 * Co_LoadStoryOverlay; the story steps then show mentor lines and wait for clicks. The private UI
 * and overlay fields are the state shared between steps.
 */
#pragma warning disable 109, 1591, 1573, 467, 1587, 472

namespace Raltebex.Generated
{
	/// <summary>
	/// Walks a first-time player through buying a car, one or two mentor pages depending on the
	/// car, and then straight into a race.
	/// </summary>
	public class CarDealerIntro : CILRuntimeBase
	{
		/// <summary>
		/// Created empty by the constructor; no method of this class pushes to it or pops from it.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public System.Collections.Generic.Stack<int> stateStack;
		#region Step Element Fields
		/// <summary>
		/// Must be assigned before RegisterTransitions is called, because every step of the chain
		/// dereferences it.
		/// </summary>
		public Crashers.CarDealerStateEntry CarDealerState;
		#endregion Step Element Fields
		/// <summary>
		/// Set only by the ready routine after a successful claim; the story-loaded step subscribes
		/// to its purchase event, so that step relies on the ready step having run first.
		/// </summary>
		private Crashers.UI_CarDealer CarDealerUI;
		private Crashers.StoryOverlay StoryUI;
		#region Step Action Methods
		/// <summary>
		/// Returns at once; the claim-and-load work runs as a routine on Foundation.TaskManager
		/// under a label naming this step.
		/// </summary>
		public void Crashers_CarDealerStateEntry_OnCarDealerTutorialIsReady(Crashers.UI_CarDealer carDealerUI)
		{
			Foundation.TaskManager.StartRoutine(Crashers_CarDealerStateEntry_OnCarDealerTutorialIsReady_Co(carDealerUI), "CarDealerIntro.Crashers_CarDealerStateEntry_OnCarDealerTutorialIsReady");
		}
		public void Crashers_UI_CarDealer_OnBuyCarSuccess(System.String newCarId)
		{
			// Unsubscribes first so that later purchases in the same session do not replay the
			// mentor dialogue.
			CarDealerUI.OnBuyCarSuccess -= Crashers_UI_CarDealer_OnBuyCarSuccess;
			CarDealerState.LogFunnelEvent("nuf", "garage_buy.png");
			// Both unlock flags are persisted; FirstInstall goes back to Locked and
			// BuyCarTutorialFinished becomes UnlockedOld, so the purchase step is recorded as
			// done.
			CarDealerState.SetPersistentUnlock(Crashers.UnlockId.FirstInstall, UnlockState.Locked);
			CarDealerState.SetPersistentUnlock(Crashers.UnlockId.BuyCarTutorialFinished, UnlockState.UnlockedOld);
			System.String obj = StringFunctions.MergeStrings("Bought CarID: ", newCarId);
			LogFunctions.FeedbackLog(obj, LogFunctions.LogType.Log);
			// Chooses the mentor line by exact car id: "Eagle" gives Intro_11_Mentor, "Hawk" gives
			// Intro_12_Mentor, "SquadCar" gives Intro_12a_Mentor, and any other id gives
			// Intro_12b_Mentor. For "Hawk", the first compare fails and the second matches.
			System.Boolean val = StringFunctions.CompareStrings(newCarId, "Eagle", StringCompareMode.Equal);
			if (val) {
				StoryUI.ShowCharacterLeft("Char_Cleaver", "Cleaver_Driver", "Intro_11_Mentor");
			}
			else {
				System.Boolean val2 = StringFunctions.CompareStrings(newCarId, "Hawk", StringCompareMode.Equal);
				if (val2) {
					StoryUI.ShowCharacterLeft("Char_Cleaver", "Cleaver_Driver", "Intro_12_Mentor");
				}
				else {
					System.Boolean val3 = StringFunctions.CompareStrings(newCarId, "SquadCar", StringCompareMode.Equal);
					if (val3) {
						StoryUI.ShowCharacterLeft("Char_Cleaver", "Cleaver_Driver", "Intro_12a_Mentor");
					}
					else {
						StoryUI.ShowCharacterLeft("Char_Cleaver", "Cleaver_Driver", "Intro_12b_Mentor");
					}
				}
			}
			// The next page waits for the player's continue click on the overlay.
			StoryUI.OnContinuClicked += new System.Action( Crashers_StoryOverlay_OnContinuClicked);
		}
		public void Crashers_StoryOverlay_OnContinuClicked()
		{
			// Swaps itself for the _1 handler, so each continue click advances exactly one page of
			// dialogue.
			StoryUI.OnContinuClicked -= new System.Action( Crashers_StoryOverlay_OnContinuClicked);
			CarDealerState.LogFunnelEvent("nuf", "vh_purchase_confirmation.png");
			StoryUI.ShowCharacterLeft("Char_Cleaver", "Cleaver_Driver", "Intro_13_Mentor");
			StoryUI.OnContinuClicked += new System.Action( Crashers_StoryOverlay_OnContinuClicked_1);
		}
		public void Crashers_StoryOverlay_OnContinuClicked_1()
		{
			// This is the last page: it hides the overlay, disables pedestrians and starts the
			// fixed "Light_Main1" race. TreeFinished comes last, after the race has been
			// requested.
			StoryUI.OnContinuClicked -= new System.Action( Crashers_StoryOverlay_OnContinuClicked_1);
			CarDealerState.LogFunnelEvent("nuf", "vh_race_challenge.png");
			StoryUI.HideStoryOverlay();
			CarDealerState.DisablePedestrians();
			CarDealerState.StartRaceDirectly("Light", "MainLocation", "Light_Main1");
			CarDealerState.TreeFinished();
		}
		/// <summary>
		/// Runs once the overlay is loaded. It caches the entry's StoryOverlay for the later pages,
		/// hides the top bar and then waits for a successful purchase.
		/// </summary>
		public void Crashers_TutorialStateEntry_OnStoryLoaded()
		{
			Crashers.StoryOverlay storyOverlay = CarDealerState.StoryOverlay;
			StoryUI = storyOverlay;
			CarDealerState.DisableTopBar();
			CarDealerUI.OnBuyCarSuccess += new Crashers.UI_CarDealer.CarIdDelegate(Crashers_UI_CarDealer_OnBuyCarSuccess);
		}
		#endregion Step Action Methods
#pragma warning restore 109, 1591, 1573, 467, 1587, 472
		#region Transitions
		/// <summary>
		/// Hooks only the two entry points; the remaining steps are subscribed one at a time by the
		/// handlers themselves.
		/// </summary>
		public void RegisterTransitions()
		{
			CarDealerState.OnCarDealerTutorialIsReady += new Crashers.CarDealerStateEntry.CarDealerTutorialDelegate(Crashers_CarDealerStateEntry_OnCarDealerTutorialIsReady);
			CarDealerState.OnStoryLoaded += new System.Action(Crashers_TutorialStateEntry_OnStoryLoaded);
		}

		/// <summary>
		/// The ready handler already removes itself when it fires, so this mostly matters when the
		/// flow is torn down before that event.
		/// </summary>
		public void UnregisterTransitions()
		{
			CarDealerState.OnCarDealerTutorialIsReady -= new Crashers.CarDealerStateEntry.CarDealerTutorialDelegate(Crashers_CarDealerStateEntry_OnCarDealerTutorialIsReady);
			CarDealerState.OnStoryLoaded -= new System.Action(Crashers_TutorialStateEntry_OnStoryLoaded);
		}

		#endregion Transitions
		#region Custom Tree Methods
		/// <summary>
		/// Keeps trying the claim every second with no limit. If SetTutorialRunning fails twice,
		/// the third try runs about two seconds later. After a successful claim it waits for the
		/// overlay load routine and then ends.
		/// </summary>
		private System.Collections.IEnumerator Crashers_CarDealerStateEntry_OnCarDealerTutorialIsReady_Co(Crashers.UI_CarDealer carDealerUI)
		{
			// Unsubscribes before looping, so a repeated ready event cannot start a second retry
			// loop.
			CarDealerState.OnCarDealerTutorialIsReady -= new Crashers.CarDealerStateEntry.CarDealerTutorialDelegate(Crashers_CarDealerStateEntry_OnCarDealerTutorialIsReady);
			while (true) {
				System.String name = CarDealerState.name;
				System.Boolean val = CarDealerState.SetTutorialRunning(name);
				if (val) {
					CarDealerUI = carDealerUI;
					UnityEngine.YieldInstruction local = Foundation.TaskManager.StartRoutine(CarDealerState.Co_LoadStoryOverlay(), "Crashers.TutorialStateEntry.Co_LoadStoryOverlay");
					yield return local;
					yield break;
				}
				yield return new UnityEngine.WaitForSeconds(1f);
			}
		}
		#endregion Custom Tree Methods
		/// <summary>
		/// Only sets up the empty stack; the fields that link steps start out null until the ready
		/// and story steps fill them in.
		/// </summary>
		public CarDealerIntro()
		{
			stateStack = new System.Collections.Generic.Stack<int>();
		}
	}
}
#pragma warning disable 109, 1591, 1573, 467, 1587, 472

namespace Raltebex.Generated
{
	/// <summary>
	/// Shows a single garage mentor page and records that the garage intro was seen.
	/// </summary>
	public class CarDealerGarageTutorial : CILRuntimeBase
	{
		[System.Runtime.CompilerServices.SpecialName]
		public System.Collections.Generic.Stack<int> stateStack;
		#region Step Element Fields
		public Crashers.CarDealerStateEntry CarDealerState;
		#endregion Step Element Fields
		private Crashers.UI_CarDealer CarDealerUI;
		private Crashers.StoryOverlay StoryUI;
		#region Step Action Methods
		public void Crashers_CarDealerStateEntry_OnCarDealerTutorialIsReady(Crashers.UI_CarDealer carDealerUI)
		{
			Foundation.TaskManager.StartRoutine(Crashers_CarDealerStateEntry_OnCarDealerTutorialIsReady_Co(carDealerUI), "CarDealerGarageTutorial.Crashers_CarDealerStateEntry_OnCarDealerTutorialIsReady");
		}
		public void Crashers_StoryOverlay_OnContinuClicked()
		{
			StoryUI.OnContinuClicked -= new System.Action( Crashers_StoryOverlay_OnContinuClicked);
			StoryUI.HideStoryOverlay();
			// Persists GarageIntroDone as UnlockedNew once the player dismisses the page.
			CarDealerState.SetPersistentUnlock(Crashers.UnlockId.GarageIntroDone, UnlockState.UnlockedNew);
			CarDealerState.TreeFinished();
		}
		public void Crashers_TutorialStateEntry_OnStoryLoaded()
		{
			Crashers.StoryOverlay storyOverlay = CarDealerState.StoryOverlay;
			StoryUI = storyOverlay;
			// Shows the page as soon as the overlay is ready, with no further wait.
			StoryUI.ShowCharacterLeft("Char_Cleaver", "Cleaver_Driver", "Garage_4_Mentor");
			StoryUI.OnContinuClicked += new System.Action( Crashers_StoryOverlay_OnContinuClicked);
		}
		#endregion Step Action Methods
#pragma warning restore 109, 1591, 1573, 467, 1587, 472
		#region Transitions
		public void RegisterTransitions()
		{
			CarDealerState.OnCarDealerTutorialIsReady += new Crashers.CarDealerStateEntry.CarDealerTutorialDelegate(Crashers_CarDealerStateEntry_OnCarDealerTutorialIsReady);
			CarDealerState.OnStoryLoaded += new System.Action(Crashers_TutorialStateEntry_OnStoryLoaded);
		}

		public void UnregisterTransitions()
		{
			CarDealerState.OnCarDealerTutorialIsReady -= new Crashers.CarDealerStateEntry.CarDealerTutorialDelegate(Crashers_CarDealerStateEntry_OnCarDealerTutorialIsReady);
			CarDealerState.OnStoryLoaded -= new System.Action(Crashers_TutorialStateEntry_OnStoryLoaded);
		}

		#endregion Transitions
		#region Custom Tree Methods
		/// <summary>
		/// Tries the claim only once. If it fails, the flow ends at once through TreeFinished and
		/// shows nothing.
		/// </summary>
		private System.Collections.IEnumerator Crashers_CarDealerStateEntry_OnCarDealerTutorialIsReady_Co(Crashers.UI_CarDealer carDealerUI)
		{
			// Removing by method group has the same effect as removing an explicitly constructed
			// delegate.
			CarDealerState.OnCarDealerTutorialIsReady -= Crashers_CarDealerStateEntry_OnCarDealerTutorialIsReady;
			System.String name = CarDealerState.name;
			System.Boolean val = CarDealerState.SetTutorialRunning(name);
			if (val) {
				CarDealerUI = carDealerUI;
				UnityEngine.YieldInstruction local = Foundation.TaskManager.StartRoutine(CarDealerState.Co_LoadStoryOverlay(), "Crashers.TutorialStateEntry.Co_LoadStoryOverlay");
				yield return local;
				yield break;
			}
			CarDealerState.TreeFinished();
		}
		#endregion Custom Tree Methods
		public CarDealerGarageTutorial()
		{
			stateStack = new System.Collections.Generic.Stack<int>();
		}
	}
}
#pragma warning disable 109, 1591, 1573, 467, 1587, 472

namespace Raltebex.Generated
{
	/// <summary>
	/// Runs on the hideout entry rather than the car dealer one: a mentor page first, then the
	/// player is pointed at the Darkweb_BTN button until they press it.
	/// </summary>
	public class CarDealerSponsorTutorial : CILRuntimeBase
	{
		[System.Runtime.CompilerServices.SpecialName]
		public System.Collections.Generic.Stack<int> stateStack;
		public Crashers.HideoutStateEntry HideoutStateEntry;
		#region Step Action Methods
		/// <summary>
		/// Cached when the story loads, and used by the continue step.
		/// </summary>
		private Crashers.StoryOverlay StoryOverlay;
		/// <summary>
		/// Set by the ready routine; the lock, alpha, unlock and button lookups all pass it to
		/// HideoutStateEntry.
		/// </summary>
		private Crashers.UI_Hideout_Overview HideoutOverview;
		public void Crashers_HideoutStateEntry_OnHideoutTutorialIsReady(Crashers.UI_Hideout_Overview obj)
		{
			Foundation.TaskManager.StartRoutine(Crashers_HideoutStateEntry_OnHideoutTutorialIsReady_Co(obj), "CarDealerSponsorTutorial.Crashers_HideoutStateEntry_OnHideoutTutorialIsReady");
		}
		/// <summary>
		/// After the page, it sets the highlight arrow's alpha to 1, unlocks Darkweb_BTN, fetches
		/// that same button and waits for its click.
		/// </summary>
		public void Crashers_StoryOverlay_OnContinuClicked()
		{
			StoryOverlay.OnContinuClicked -= new System.Action( Crashers_StoryOverlay_OnContinuClicked);
			HideoutStateEntry.LogFunnelEvent("nuf", "vh_sponsor_hideout_intro.png");
			StoryOverlay.HideStoryOverlay();
			HideoutStateEntry.SetScreenElementAlpha("HighlightArrow_DARKWEB", HideoutOverview, 1f);
			Crashers.CanvasGroupData val = HideoutStateEntry.UnlockScreenElement("Darkweb_BTN", HideoutOverview);
			Happy.UI.HappyButton buttonById = HideoutStateEntry.GetButtonById("Darkweb_BTN", HideoutOverview);
			SponsorButton = buttonById;
			SponsorButton.OnButtonClicked += new System.Action( Happy_UI_HappyButton_OnButtonClicked);
		}
		/// <summary>
		/// Assigned only inside the continue step; the click handler needs it so that it can
		/// unsubscribe.
		/// </summary>
		public Happy.UI.HappyButton SponsorButton;
		public void Happy_UI_HappyButton_OnButtonClicked()
		{
			// The flow finishes on the first click, and the funnel event is logged before
			// TreeFinished.
			SponsorButton.OnButtonClicked -= new System.Action( Happy_UI_HappyButton_OnButtonClicked);
			HideoutStateEntry.LogFunnelEvent("nuf", "vh_sponsor_hideout_shop_selected.png");
			HideoutStateEntry.TreeFinished();
		}
		public void Crashers_TutorialStateEntry_OnStoryLoaded()
		{
			Crashers.StoryOverlay storyOverlay = HideoutStateEntry.StoryOverlay;
			StoryOverlay = storyOverlay;
			// Locks the overview screen before the mentor line; the continue step later unlocks
			// the Darkweb_BTN element by itself.
			Crashers.CanvasGroupData val = HideoutStateEntry.LockScreen(HideoutOverview);
			StoryOverlay.ShowCharacterLeft("Char_Cleaver", "Cleaver_Driver", "SPONSORSHOP_01_MENTOR");
			StoryOverlay.OnContinuClicked += new System.Action( Crashers_StoryOverlay_OnContinuClicked);
		}
		#endregion Step Action Methods
#pragma warning restore 109, 1591, 1573, 467, 1587, 472
		#region Transitions
		public void RegisterTransitions()
		{
			HideoutStateEntry.OnHideoutTutorialIsReady += new System.Action<Crashers.UI_Hideout_Overview>(Crashers_HideoutStateEntry_OnHideoutTutorialIsReady);
			HideoutStateEntry.OnStoryLoaded += new System.Action(Crashers_TutorialStateEntry_OnStoryLoaded);
		}

		public void UnregisterTransitions()
		{
			HideoutStateEntry.OnHideoutTutorialIsReady -= new System.Action<Crashers.UI_Hideout_Overview>(Crashers_HideoutStateEntry_OnHideoutTutorialIsReady);
			HideoutStateEntry.OnStoryLoaded -= new System.Action(Crashers_TutorialStateEntry_OnStoryLoaded);
		}

		#endregion Transitions
		#region Custom Tree Methods
		/// <summary>
		/// Same single-try claim as the garage flow. Here the top bar is disabled before the
		/// overlay loads, not in the story step.
		/// </summary>
		private System.Collections.IEnumerator Crashers_HideoutStateEntry_OnHideoutTutorialIsReady_Co(Crashers.UI_Hideout_Overview obj)
		{
			HideoutStateEntry.OnHideoutTutorialIsReady -= Crashers_HideoutStateEntry_OnHideoutTutorialIsReady;
			System.String name = HideoutStateEntry.name;
			System.Boolean val = HideoutStateEntry.SetTutorialRunning(name);
			if (val) {
				HideoutOverview = obj;
				HideoutStateEntry.DisableTopBar();
				UnityEngine.YieldInstruction local = Foundation.TaskManager.StartRoutine(HideoutStateEntry.Co_LoadStoryOverlay(), "Crashers.TutorialStateEntry.Co_LoadStoryOverlay");
				yield return local;
				yield break;
			}
			HideoutStateEntry.TreeFinished();
		}
		#endregion Custom Tree Methods
		public CarDealerSponsorTutorial()
		{
			stateStack = new System.Collections.Generic.Stack<int>();
		}
	}
}
#pragma warning disable 109, 1591, 1573, 467, 1587, 472

namespace Raltebex.Generated
{
	/// <summary>
	/// Claims the tutorial and keeps the dealer UI, with no story overlay. On a successful claim
	/// this class does nothing more and does not call TreeFinished.
	/// </summary>
	public class CarDealerUnlocks : CILRuntimeBase
	{
		[System.Runtime.CompilerServices.SpecialName]
		public System.Collections.Generic.Stack<int> stateStack;
		#region Step Element Fields
		public Crashers.CarDealerStateEntry CarDealerEntry;
		#endregion Step Element Fields
		private Crashers.UI_CarDealer CarDealerUI;
		#region Step Action Methods
		/// <summary>
		/// Runs synchronously, with no routine. A failed claim ends the flow at once through
		/// TreeFinished.
		/// </summary>
		public void Crashers_CarDealerStateEntry_OnCarDealerTutorialIsReady(Crashers.UI_CarDealer carDealerUI)
		{
			CarDealerEntry.OnCarDealerTutorialIsReady -= Crashers_CarDealerStateEntry_OnCarDealerTutorialIsReady;
			System.String name = CarDealerEntry.name;
			System.Boolean val = CarDealerEntry.SetTutorialRunning(name);
			if (val) {
				CarDealerUI = carDealerUI;
			}
			else {
				CarDealerEntry.TreeFinished();
			}
		}
		#endregion Step Action Methods
#pragma warning restore 109, 1591, 1573, 467, 1587, 472
		#region Transitions
		public void RegisterTransitions()
		{
			// Only the ready event is hooked, since this flow has no story-loaded step.
			CarDealerEntry.OnCarDealerTutorialIsReady += new Crashers.CarDealerStateEntry.CarDealerTutorialDelegate(Crashers_CarDealerStateEntry_OnCarDealerTutorialIsReady);
		}

		public void UnregisterTransitions()
		{
			CarDealerEntry.OnCarDealerTutorialIsReady -= new Crashers.CarDealerStateEntry.CarDealerTutorialDelegate(Crashers_CarDealerStateEntry_OnCarDealerTutorialIsReady);
		}

		#endregion Transitions
		public CarDealerUnlocks()
		{
			stateStack = new System.Collections.Generic.Stack<int>();
		}
	}
}
