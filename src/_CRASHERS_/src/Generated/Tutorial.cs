/*
 * Runs two scripted tutorials as chains of event handlers: a car-health walkthrough on the zone
 * map and an upgrade walkthrough on the hideout upgrade screen. Each class is attached to its
 * state entry by SubscribeEvents. The first ready event starts a small coroutine that claims the
 * tutorial with SetTutorialRunning, locks the screen and loads the story overlay, and the
 * OnStoryLoaded handler then shows the first mentor line. From there each step handler detaches
 * itself from the event that called it and attaches the next step, so one continue click, slot
 * choice or purchase moves the script forward by one step. The CanvasGroupData returned by locking
 * is kept in fields so the last step can reset it before calling TreeFinished.
 */
using Happy.UI;
using Foundation;
using Selrania;
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Crashers;
using Random=UnityEngine.Random;
using Object=UnityEngine.Object;



namespace Raltebex.Generated
{
	/// <summary>
	/// Car-health tutorial on the zone map. The handler names run out of order; the actual sequence
	/// is OnContinuClicked (after 1B), _4, _5, _7, _8, _9, the popup-ready handler, _1, _2, _6, the
	/// standard repair success handler, and finally _3. ZoneUI must arrive through
	/// OnZoneMapTutorialIsReady before the zone-select routine locks it, and StoryOverlay must
	/// arrive through OnStoryLoaded before any continue step runs.
	/// </summary>
	public class CarHealthTutorial : CILRuntimeBase
	{
		[System.Runtime.CompilerServices.SpecialName]
		public Stack<int> ExecutionStack;

		/// <summary>
		/// Taken from ActiveTopbarUI when the tutorial starts; the health arrows and the Health_BTN
		/// highlight are placed on it.
		/// </summary>
		private UI_Topbar TopbarUI;
		private Crashers.StoryOverlay StoryOverlay;
		private UIPopoup_CarHealth CarHealthPopup;
		/// <summary>
		/// Raises every event this class listens to and performs all locking, highlighting and
		/// logging; SubscribeEvents dereferences it, so it must be assigned first.
		/// </summary>
		public Crashers.ZoneMapOverviewStateEntry ZonemapEntry;
		private UI_ZoneMap_ZoneSelect ZoneSelectUI;
		public CanvasGroupData TopbarCanvas;
		private UI_ZoneMap ZoneUI;
		/// <summary>
		/// Set by the start routine from LockScreen on the zone map; the final step resets it
		/// together with ZoneSelectCanvas and HealthCanvas.
		/// </summary>
		public CanvasGroupData ZonemapCanvas;

		public CanvasGroupData ZoneSelectCanvas;

		/// <summary>
		/// Lock taken on the health popup when it opens; reset in the final step.
		/// </summary>
		public CanvasGroupData HealthCanvas;
		public CanvasGroupData HealthButtonCanvas;

		/// <summary>
		/// Runs when the player opens the health popup after the Health_BTN step. It stores the
		/// popup, sets every top bar flag to false, unlocks and highlights Free_Overcharge_BTN,
		/// records CarHealthIntroStarted, locks the popup, drops the race selected at story load
		/// and shows 5_Mentor.
		/// </summary>
		public void Crashers_TutorialEntry_OnCarHealthPopupIsReady(UIPopoup_CarHealth obj)
		{
			// Detached first so that opening the popup a second time does not rerun this step.
			ZonemapEntry.OnCarHealthPopupIsReady -= Crashers_TutorialEntry_OnCarHealthPopupIsReady;
			ZonemapEntry.SetScreenElementAlpha(@"HighlightArrow_HEALTH", TopbarUI, 0f);
			CarHealthPopup = obj;
			ZonemapEntry.LogFunnelEvent(@"nuf", @"tap_health_popup.png");
			ZonemapEntry.SetTopBarState( false, false, false, false, false);
			var unlockedObj = ZonemapEntry.UnlockScreenElement(@"Free_Overcharge_BTN", CarHealthPopup);
			ZonemapEntry.HighlightScreenElement(@"Free_Overcharge_BTN", CarHealthPopup);
			ZonemapEntry.SetPersistentUnlock(UnlockId.CarHealthIntroStarted, UnlockState.UnlockedNew);
			ZonemapEntry.DisableTopBar();
			var lockedObj = ZonemapEntry.LockScreen(CarHealthPopup);
			HealthCanvas = lockedObj;
			ZonemapEntry.UnHighlightScreenElement(@"Health_BTN", TopbarUI);
			ZoneUI.DeselectRace();
			StoryOverlay.ShowCharacterLeft(@"Char_Cleaver", @"Cleaver_Driver", @"CarHealth_5_Mentor");
			// The next continue click goes to _1, which carries the dialogue on inside the popup.
			StoryOverlay.OnContinuClicked += Crashers_StoryOverlay_OnContinuClicked_1;
		}


		/// <summary>
		/// Step after the opening 1B line: shows the COST arrow on the zone-select UI, then plays
		/// 2B. It must remove itself before adding _4 because OnContinuClicked is shared by every
		/// step; a handler left attached would run again on the next click and replay its line.
		/// </summary>
		public void Crashers_StoryOverlay_OnContinuClicked()
		{
			StoryOverlay.OnContinuClicked -= Crashers_StoryOverlay_OnContinuClicked;
			ZonemapEntry.SetScreenElementAlpha(@"HighlightArrow_COST", ZoneSelectUI, 1f);
			ZonemapEntry.LogFunnelEvent(@"nuf", @"vh_health_refill.png");
			StoryOverlay.ShowCharacterLeft(@"Char_Cleaver", @"Cleaver_Driver", @"CarHealth_2B_Mentor");
			StoryOverlay.OnContinuClicked += Crashers_StoryOverlay_OnContinuClicked_4;
		}


		/// <summary>
		/// Popup step after 5_Mentor: logs the materials view and shows 6c; the next click goes to
		/// _2.
		/// </summary>
		public void Crashers_StoryOverlay_OnContinuClicked_1()
		{
			StoryOverlay.OnContinuClicked -= Crashers_StoryOverlay_OnContinuClicked_1;
			ZonemapEntry.LogFunnelEvent(@"nuf", @"vh_health_materials.png");
			StoryOverlay.ShowCharacterLeft(@"Char_Cleaver", @"Cleaver_Driver", @"CarHealth_6c_Mentor");
			StoryOverlay.OnContinuClicked += Crashers_StoryOverlay_OnContinuClicked_2;
		}


		/// <summary>
		/// Shows 7C, then hands the next click to _6, which hides the overlay so the player can act
		/// inside the popup.
		/// </summary>
		public void Crashers_StoryOverlay_OnContinuClicked_2()
		{
			StoryOverlay.OnContinuClicked -= Crashers_StoryOverlay_OnContinuClicked_2;
			ZonemapEntry.LogFunnelEvent(@"nuf", @"vh_health_gold.png");
			StoryOverlay.ShowCharacterLeft(@"Char_Cleaver", @"Cleaver_Driver", @"CarHealth_7C_Mentor");
			StoryOverlay.OnContinuClicked += Crashers_StoryOverlay_OnContinuClicked_6;
		}


		public void Crashers_UIPopoup_CarHealth_OnOverchargePurchaseSuccess()
		{
			CarHealthPopup.OnOverchargePurchaseSuccess -= Crashers_UIPopoup_CarHealth_OnOverchargePurchaseSuccess;
			ZonemapEntry.LogFunnelEvent(@"nuf", @"tap_overcharge.png");
			ZonemapEntry.SetScreenElementAlpha(@"HighlightArrow_OVERCHARGE", CarHealthPopup, 0f);
			var grphc = ZonemapEntry.GetScreenElementById(@"Highlight_Standard_BTN", CarHealthPopup);
			var locked = ZonemapEntry.LockScreenElement(grphc);
			var graphic = ZonemapEntry.GetScreenElementById(@"Free_Overcharge_BTN", CarHealthPopup);
			var ph = ZonemapEntry.LockScreenElement(graphic);
			StoryOverlay.HideStoryOverlay();
			StoryOverlay.ShowCharacterLeft(@"Char_Cleaver", @"Cleaver_Driver", @"CarHealth_9_Mentor");
			StoryOverlay.OnContinuClicked += Crashers_StoryOverlay_OnContinuClicked_3;
		}


		/// <summary>
		/// Passes the work to ZoneSelectReadyRoutine through TaskManager so that the story overlay
		/// load can be waited on.
		/// </summary>
		public void Crashers_ZoneMapOverviewStateEntry_OnZoneMapSelectStateIsReady(UI_ZoneMap_ZoneSelect obj)
		{
			TaskManager.StartRoutine(Crashers_ZoneMapOverviewStateEntry_OnZoneMapSelectStateIsReady_Co(obj), @"CarHealthTutorial.Crashers_ZoneMapOverviewStateEntry_OnZoneMapSelectStateIsReady");
		}


		/// <summary>
		/// Only stores the zone map UI and detaches. The start routine locks ZoneUI later, so this
		/// event has to fire before OnZoneMapSelectStateIsReady.
		/// </summary>
		public void Crashers_ZoneMapOverviewStateEntry_OnZoneMapTutorialIsReady(Crashers.UI_ZoneMap obj)
		{
			ZonemapEntry.OnZoneMapTutorialIsReady -= Crashers_ZoneMapOverviewStateEntry_OnZoneMapTutorialIsReady;
			ZoneUI = obj;
		}


		/// <summary>
		/// Final step, reached after 9_Mentor. It turns health regeneration back on after the start
		/// routine switched it off, resets the three locked canvases, hides the overlay, records
		/// CarHealthIntroDone and calls TreeFinished.
		/// </summary>
		public void Crashers_StoryOverlay_OnContinuClicked_3()
		{
			StoryOverlay.OnContinuClicked -= Crashers_StoryOverlay_OnContinuClicked_3;
			ZonemapEntry.EnableHealthRegeneration();
			ZonemapEntry.LogFunnelEvent(@"nuf", @"vh_health_confirm.png");
			ZonemapEntry.ResetCanvasElement(HealthCanvas);
			ZonemapEntry.ResetCanvasElement(ZoneSelectCanvas);
			ZonemapEntry.ResetCanvasElement(ZonemapCanvas);
			StoryOverlay.HideStoryOverlay();
			ZonemapEntry.SetPersistentUnlock(UnlockId.CarHealthIntroDone, UnlockState.UnlockedNew);
			ZonemapEntry.TreeFinished();
		}


		public void Crashers_UI_ZoneMap_OnRaceDataChanged(RaceData obj)
		{
			ZoneUI.OnRaceDataChanged -= Crashers_UI_ZoneMap_OnRaceDataChanged;
		}


		/// <summary>
		/// Hides the COST arrow from the previous step and shows the arrow on the top bar's
		/// HEALTH_VALUE element while 3B plays.
		/// </summary>
		public void Crashers_StoryOverlay_OnContinuClicked_4()
		{
			StoryOverlay.OnContinuClicked -= Crashers_StoryOverlay_OnContinuClicked_4;
			ZonemapEntry.SetScreenElementAlpha(@"HighlightArrow_COST", ZoneSelectUI, 0f);
			ZonemapEntry.SetScreenElementAlpha(@"HighlightArrow_HEALTH_VALUE", TopbarUI, 1f);
			StoryOverlay.ShowCharacterLeft(@"Char_Cleaver", @"Cleaver_Driver", @"CarHealth_3B_Mentor");
			StoryOverlay.OnContinuClicked += Crashers_StoryOverlay_OnContinuClicked_5;
		}


		/// <summary>
		/// Dialogue-only step: plays 4B and routes the next click to _7.
		/// </summary>
		public void Crashers_StoryOverlay_OnContinuClicked_5()
		{
			StoryOverlay.OnContinuClicked -= Crashers_StoryOverlay_OnContinuClicked_5;
			StoryOverlay.ShowCharacterLeft(@"Char_Cleaver", @"Cleaver_Driver", @"CarHealth_4B_Mentor");
			StoryOverlay.OnContinuClicked += Crashers_StoryOverlay_OnContinuClicked_7;
		}


		/// <summary>
		/// Reached after 7C in the popup. It unlocks the standard repair buttons and shows the
		/// OVERCHARGE arrow, then waits for OnStandardRepairPurchaseSuccess instead of a continue
		/// click.
		/// </summary>
		public void Crashers_StoryOverlay_OnContinuClicked_6()
		{
			StoryOverlay.OnContinuClicked -= Crashers_StoryOverlay_OnContinuClicked_6;
			StoryOverlay.HideStoryOverlay();
			var unlockedObj1 = ZonemapEntry.UnlockScreenElement(@"Standard_BTN", CarHealthPopup);
			var unlockedObj2 = ZonemapEntry.UnlockScreenElement(@"Highlight_Standard_BTN", CarHealthPopup);
			ZonemapEntry.SetScreenElementAlpha(@"HighlightArrow_OVERCHARGE", CarHealthPopup, 1f);
			CarHealthPopup.OnStandardRepairPurchaseSuccess += Crashers_UIPopoup_CarHealth_OnStandardRepairPurchaseSuccess;
		}


		/// <summary>
		/// Runs when the standard repair purchase succeeds. It hides the arrow, locks both the
		/// standard highlight and Free_Overcharge_BTN, shows 9_Mentor and routes the next click to
		/// _3.
		/// </summary>
		public void Crashers_UIPopoup_CarHealth_OnStandardRepairPurchaseSuccess()
		{
			CarHealthPopup.OnStandardRepairPurchaseSuccess -= Crashers_UIPopoup_CarHealth_OnStandardRepairPurchaseSuccess;
			ZonemapEntry.LogFunnelEvent(@"nuf", @"tap_overcharge.png");
			ZonemapEntry.SetScreenElementAlpha(@"HighlightArrow_OVERCHARGE", CarHealthPopup, 0f);
			var grphc = ZonemapEntry.GetScreenElementById(@"Highlight_Standard_BTN", CarHealthPopup);
			var locked = ZonemapEntry.LockScreenElement(grphc);
			var graphic = ZonemapEntry.GetScreenElementById(@"Free_Overcharge_BTN", CarHealthPopup);
			var ph = ZonemapEntry.LockScreenElement(graphic);
			StoryOverlay.HideStoryOverlay();
			StoryOverlay.ShowCharacterLeft(@"Char_Cleaver", @"Cleaver_Driver", @"CarHealth_9_Mentor");
			StoryOverlay.OnContinuClicked += Crashers_StoryOverlay_OnContinuClicked_3;
		}


		/// <summary>
		/// This step and _8 only play 5B and 6B; the HEALTH_VALUE arrow shown in _4 stays visible
		/// until _9.
		/// </summary>
		public void Crashers_StoryOverlay_OnContinuClicked_7()
		{
			StoryOverlay.OnContinuClicked -= Crashers_StoryOverlay_OnContinuClicked_7;
			StoryOverlay.ShowCharacterLeft(@"Char_Cleaver", @"Cleaver_Driver", @"CarHealth_5B_Mentor");
			StoryOverlay.OnContinuClicked += Crashers_StoryOverlay_OnContinuClicked_8;
		}


		public void Crashers_StoryOverlay_OnContinuClicked_8()
		{
			StoryOverlay.OnContinuClicked -= Crashers_StoryOverlay_OnContinuClicked_8;
			StoryOverlay.ShowCharacterLeft(@"Char_Cleaver", @"Cleaver_Driver", @"CarHealth_6B_Mentor");
			StoryOverlay.OnContinuClicked += Crashers_StoryOverlay_OnContinuClicked_9;
		}


		/// <summary>
		/// Last zone-map step: clears the HEALTH_VALUE arrow and points the player at the top bar's
		/// health button. It then waits for OnCarHealthPopupIsReady instead of another continue
		/// click.
		/// </summary>
		public void Crashers_StoryOverlay_OnContinuClicked_9()
		{
			StoryOverlay.OnContinuClicked -= Crashers_StoryOverlay_OnContinuClicked_9;
			ZonemapEntry.SetScreenElementAlpha(@"HighlightArrow_HEALTH_VALUE", TopbarUI, 0f);
			// Uses the hide variant that keeps the top bar locked. The SetTopBarState call below
			// then passes true in its fourth flag only.
			StoryOverlay.HideStoryOverlayWithoutUnlockingTopbar();
			ZonemapEntry.SetTopBarState( false, false, false, true, false);
			ZonemapEntry.HighlightScreenElement(@"Health_BTN", TopbarUI);
			ZonemapEntry.SetScreenElementAlpha(@"HighlightArrow_HEALTH", TopbarUI, 1f);
			ZonemapEntry.OnCarHealthPopupIsReady += Crashers_TutorialEntry_OnCarHealthPopupIsReady;
		}


		/// <summary>
		/// Starts the dialogue once the overlay is loaded. It caches ZonemapEntry.StoryOverlay for
		/// every later step, shows 1B and selects the GrindLocation race, which the popup step
		/// deselects later.
		/// </summary>
		public void Crashers_TutorialStateEntry_OnStoryLoaded()
		{
			Crashers.StoryOverlay getResult = ZonemapEntry.StoryOverlay;
			StoryOverlay = getResult;
			StoryOverlay.ShowCharacterLeft(@"Char_Cleaver", @"Cleaver_Driver", @"CarHealth_1B_Mentor");
			ZoneUI.SelectRace(@"GrindLocation");
			StoryOverlay.OnContinuClicked += Crashers_StoryOverlay_OnContinuClicked;
		}


		/// <summary>
		/// Attaches the three start handlers; ZonemapEntry must already be set. Each of them
		/// detaches itself when it fires, except the OnStoryLoaded handler, which stays attached
		/// until UnsubscribeEvents.
		/// </summary>
		public void SubscribeEvents()
		{
			ZonemapEntry.OnZoneMapSelectStateIsReady += Crashers_ZoneMapOverviewStateEntry_OnZoneMapSelectStateIsReady;
			ZonemapEntry.OnZoneMapTutorialIsReady += Crashers_ZoneMapOverviewStateEntry_OnZoneMapTutorialIsReady;
			ZonemapEntry.OnStoryLoaded += Crashers_TutorialStateEntry_OnStoryLoaded;
		}


		/// <summary>
		/// Detaches the same three handlers. Removing a handler that has already detached itself
		/// has no effect in C#, so this can be called at any point.
		/// </summary>
		public void UnsubscribeEvents()
		{
			ZonemapEntry.OnZoneMapSelectStateIsReady -= Crashers_ZoneMapOverviewStateEntry_OnZoneMapSelectStateIsReady;
			ZonemapEntry.OnZoneMapTutorialIsReady -= Crashers_ZoneMapOverviewStateEntry_OnZoneMapTutorialIsReady;
			ZonemapEntry.OnStoryLoaded -= Crashers_TutorialStateEntry_OnStoryLoaded;
		}


		/// <summary>
		/// Builds the routine object by hand instead of using yield return; all state for the run
		/// lives in its fields and in the owner reference.
		/// </summary>
		private IEnumerator Crashers_ZoneMapOverviewStateEntry_OnZoneMapSelectStateIsReady_Co(UI_ZoneMap_ZoneSelect obj)
		{
			ZoneSelectReadyRoutine routine = new ZoneSelectReadyRoutine();
			routine.owner = this;
			routine.obj = obj;
			return routine;
		}


		public CarHealthTutorial()
		{
			ExecutionStack = new Stack<int>();
		}

		/// <summary>
		/// Hand-written enumerator with two states. Trace: the first MoveNext runs with state 0,
		/// does all the setup, sets state to 1 and returns true with the overlay load in Current.
		/// The next MoveNext sees state 1 and returns false, which ends the coroutine. The early
		/// returns leave state at 0 but return false, so the runner stops there as well.
		/// </summary>
		private sealed class ZoneSelectReadyRoutine : IEnumerator
		{
			internal int state;
			internal object current;
			internal CarHealthTutorial owner;
			internal UI_ZoneMap_ZoneSelect obj;
			internal bool currentCarCanRace;
			internal string entryName;
			internal bool tutorialStarted;
			internal UI_Topbar topbar;
			internal CanvasGroupData zonemapCanvas;
			internal CanvasGroupData zoneSelectCanvas;
			internal YieldInstruction storyLoad;

			public ZoneSelectReadyRoutine()
			{
			}


			/// <summary>
			/// Leaves state unchanged, so an instance that has already run keeps returning false
			/// from MoveNext.
			/// </summary>
			public void Reset()
			{
			}
			object System.Collections.IEnumerator.Current
			{
				get
				{
					return current;
				}
			}

			public bool MoveNext()
			{
				if (state != 0)
				{
					return false;
				}
				// Detached first, so a later zone-select ready event does not start the tutorial
				// again, even when one of the checks below ends the routine.
				owner.ZonemapEntry.OnZoneMapSelectStateIsReady -= owner.Crashers_ZoneMapOverviewStateEntry_OnZoneMapSelectStateIsReady;
				owner.ZoneSelectUI = obj;
				// If the current car can race, the routine ends without calling SetTutorialRunning
				// or TreeFinished.
				currentCarCanRace = owner.ZoneSelectUI.CurrentCarCanRace;
				if (currentCarCanRace)
				{
					return false;
				}
				entryName = owner.ZonemapEntry.name;
				// If SetTutorialRunning returns false, the tutorial was not claimed; TreeFinished
				// is called and nothing gets locked.
				tutorialStarted = owner.ZonemapEntry.SetTutorialRunning(entryName);
				if (!tutorialStarted)
				{
					owner.ZonemapEntry.TreeFinished();
					return false;
				}
				topbar = owner.ZonemapEntry.ActiveTopbarUI;
				owner.TopbarUI = topbar;
				// Regeneration stays off until the final continue step turns it back on.
				owner.ZonemapEntry.DisableHealthRegeneration();
				// Relies on ZoneUI already being set by OnZoneMapTutorialIsReady. Both lock
				// results are kept for the final reset.
				zonemapCanvas = owner.ZonemapEntry.LockScreen(owner.ZoneUI);
				owner.ZonemapCanvas = zonemapCanvas;
				zoneSelectCanvas = owner.ZonemapEntry.LockScreen(owner.ZoneSelectUI);
				owner.ZoneSelectCanvas = zoneSelectCanvas;
				owner.ZonemapEntry.DisableTopBar();
				// Returning true with this YieldInstruction as Current makes the runner wait for
				// the load; state 1 makes the following MoveNext finish.
				storyLoad = TaskManager.StartRoutine(owner.ZonemapEntry.Co_LoadStoryOverlay(), @"Crashers.TutorialStateEntry.Co_LoadStoryOverlay");
				current = storyLoad;
				state = 1;
				return true;
			}
		}
	}


	/// <summary>
	/// Upgrade-screen tutorial. The sequence is: start routine, OnStoryLoaded (Intro_18), a
	/// continue click (Intro_19 hint on the Power slot), a slot change to Power (Intro_20 hint on
	/// the buy button), the buy click, OnUpgradeSucceeded (Intro_21) and a final continue.
	/// UpgradeState must be set before SubscribeEvents.
	/// </summary>
	public class CarUpgradeIntro : CILRuntimeBase
	{
		[System.Runtime.CompilerServices.SpecialName]
		public Stack<int> ExecutionStack;
		public Crashers.UpgradeStateEntry UpgradeState;
		private UI_Hideout_Upgrade UpgradeScreen;
		private Crashers.StoryOverlay StoryUI;
		/// <summary>
		/// Holds the upgrade screen lock; the final continue step resets it.
		/// </summary>
		public CanvasGroupData CanvasGroup;
		private UI_Topbar TopbarUI;
		public Crashers.MenuStateEntry MenuEntry;
		private HappyButton HappyButton;
		/// <summary>
		/// Buy button looked up by id in the slot-change step; kept so its click handler can be
		/// detached later.
		/// </summary>
		public HappyButton UpgradeButton;

		public void Crashers_UpgradeStateEntry_OnUpgradeTutorialIsReady(UI_Hideout_Upgrade obj)
		{
			TaskManager.StartRoutine(Crashers_UpgradeStateEntry_OnUpgradeTutorialIsReady_Co(obj), @"CarUpgradeIntro.Crashers_UpgradeStateEntry_OnUpgradeTutorialIsReady");
		}


		/// <summary>
		/// Runs after Intro_18. It hides the upgrade description, unlocks and shows the Power
		/// slot's highlight, shows the POWER arrow and a floating hint, then waits for a slot
		/// selection instead of another click.
		/// </summary>
		public void Crashers_StoryOverlay_OnContinuClicked()
		{
			StoryUI.OnContinuClicked -= Crashers_StoryOverlay_OnContinuClicked;
			var graphic = UpgradeState.GetScreenElementById(@"UpgradeDescription", UpgradeScreen);
			UpgradeState.DisableCanvasObject(graphic);
			UpgradeState.LogFunnelEvent(@"nuf", @"vh_upgrade_power.png");
			var unlockedObj = UpgradeState.UnlockScreenElement(@"Power_BTN", UpgradeScreen);
			var highlightedButton = UpgradeState.GetScreenElementById(@"Highlight_Power_BTN", UpgradeScreen);
			UpgradeState.EnableCanvasObject(highlightedButton);
			var obj = UpgradeState.UnlockScreenElement(@"Highlight_Power_BTN", UpgradeScreen);
			UpgradeState.SetScreenElementAlpha(@"HighlightArrow_POWER", UpgradeScreen, 1f);
			StoryUI.ShowFloatingCTA(@"Intro_19_CTA", new Vector2(110f, 170f), new Vector2(600f, 100f));
			UpgradeScreen.OnSelectedSlotChanged += Crashers_UI_Hideout_Upgrade_OnSelectedSlotChanged;
		}


		/// <summary>
		/// Converts the slot type to text and acts only on "Power". For example, choosing a slot
		/// whose text is anything else returns without detaching, so the next selection is checked
		/// again; choosing Power detaches the handler and moves on.
		/// </summary>
		public void Crashers_UI_Hideout_Upgrade_OnSelectedSlotChanged(CarUpgrade.SlotType arg1, CarUpgrade arg2)
		{
			var getresult = StringFunctions.ToString(arg1);
			var strComp = StringFunctions.CompareStrings(getresult, @"Power", StringCompareMode.Equal);
			if (strComp)
			{
				UpgradeScreen.OnSelectedSlotChanged -= Crashers_UI_Hideout_Upgrade_OnSelectedSlotChanged;
				StoryUI.HideStoryOverlay();
				UpgradeState.LogFunnelEvent(@"nuf", @"tap_power_slot.png");
				var graphic = UpgradeState.GetScreenElementById(@"Highlight_Power_BTN", UpgradeScreen);
				UpgradeState.SetScreenElementAlpha(@"HighlightArrow_POWER", UpgradeScreen, 0f);
				var lockedscrEle = UpgradeState.LockScreenElement(graphic);
				UpgradeState.DisableCanvasObject(graphic);
				// Locks the screen again and replaces the CanvasGroupData stored at story load;
				// the final step resets this newer value.
				var lockedObj = UpgradeState.LockScreen(UpgradeScreen);
				CanvasGroup = lockedObj;
				StoryUI.ShowFloatingCTA(@"Intro_20_CTA", new Vector2(50f, 320f), new Vector2(600f, 100f));
				var unlockedObj = UpgradeState.UnlockScreenElement(@"BuyUpgrade_BTN", UpgradeScreen);
				UpgradeState.SetScreenElementAlpha(@"HighlightArrow_BUY", UpgradeScreen, 1f);
				UpgradeState.HighlightPurchaseButton();
				var getButtonById = UpgradeState.GetButtonById(@"BuyUpgrade_BTN", UpgradeScreen);
				UpgradeButton = getButtonById;
				// Only a valid button gets the click handler that leads to the next step;
				// otherwise both branches return the same way.
				var isValid = Selrania.Utils.IsObjectValid(getButtonById);
				if (isValid)
				{
					UpgradeButton.OnButtonClicked += Happy_UI_HappyButton_OnButtonClicked_1;
					return;
				}
				return;
			}
		}


		/// <summary>
		/// Records UpgradeTutorialDone as soon as the upgrade succeeds, before the player dismisses
		/// the confirmation line.
		/// </summary>
		public void Crashers_UI_Hideout_Upgrade_OnUpgradeSucceeded()
		{
			UpgradeScreen.OnUpgradeSucceeded -= Crashers_UI_Hideout_Upgrade_OnUpgradeSucceeded;
			UpgradeState.LogFunnelEvent(@"nuf", @"upgrade_engine.png");
			UpgradeState.SetPersistentUnlock(UnlockId.UpgradeTutorialDone, UnlockState.UnlockedOld);
			StoryUI.ShowCharacterLeft(@"Char_Cleaver", @"Cleaver_Driver", @"Intro_21_Mentor");
			StoryUI.OnContinuClicked += Crashers_StoryOverlay_OnContinuClicked_1;
		}


		/// <summary>
		/// Last step: hides the overlay, resets the locked screen, reopens Power_BTN, calls
		/// EndUpgradeTutorial on the screen, unlocks Back_BTN on the top bar and calls
		/// TreeFinished.
		/// </summary>
		public void Crashers_StoryOverlay_OnContinuClicked_1()
		{
			StoryUI.OnContinuClicked -= Crashers_StoryOverlay_OnContinuClicked_1;
			UpgradeState.LogFunnelEvent(@"nuf", @"vh_engine_upgrade_confirmation.png");
			StoryUI.HideStoryOverlay();
			UpgradeState.ResetCanvasElement(CanvasGroup);
			var unlockedObj = UpgradeState.UnlockScreenElement(@"Power_BTN", UpgradeScreen);
			UpgradeScreen.EndUpgradeTutorial();
			var ph = UpgradeState.UnlockScreenElement(@"Back_BTN", TopbarUI);
			UpgradeState.TreeFinished();
		}


		public void Happy_UI_HappyButton_OnButtonClicked()
		{
			HappyButton.OnButtonClicked -= Happy_UI_HappyButton_OnButtonClicked;
			var graphic = UpgradeState.GetScreenElementById(@"UpgradeDescription", UpgradeScreen);
			UpgradeState.EnableCanvasObject(graphic);
			UpgradeState.LogFunnelEvent(@"nuf", @"tap_back_button.png");
			LogFunctions.FeedbackLog(@"Back Btn clicked", LogFunctions.LogType.Warning);
			UpgradeState.UnHighlightScreenElement(@"Back_BTN", TopbarUI);
			UpgradeState.SetScreenElementAlpha(@"HighlightArrow_BACK", TopbarUI, 0f);
			UpgradeState.TreeFinished();
		}


		/// <summary>
		/// Runs after the buy tap. It locks Power_BTN and the buy button, clears the BUY arrow and
		/// waits for OnUpgradeSucceeded.
		/// </summary>
		public void Happy_UI_HappyButton_OnButtonClicked_1()
		{
			UpgradeButton.OnButtonClicked -= Happy_UI_HappyButton_OnButtonClicked_1;
			StoryUI.HideStoryOverlay();
			var highlightedobj = UpgradeState.GetScreenElementById(@"Power_BTN", UpgradeScreen);
			var scrEle12 = UpgradeState.LockScreenElement(highlightedobj);
			var highlightedButton = UpgradeState.GetScreenElementById(@"BuyUpgrade_BTN", UpgradeScreen);
			var scrEle = UpgradeState.LockScreenElement(highlightedButton);
			UpgradeState.SetScreenElementAlpha(@"HighlightArrow_BUY", UpgradeScreen, 0f);
			UpgradeScreen.OnUpgradeSucceeded += Crashers_UI_Hideout_Upgrade_OnUpgradeSucceeded;
		}


		/// <summary>
		/// Caches the overlay and hides it, reads the top bar again although the start routine
		/// already set it, disables the top bar, locks the upgrade screen and opens the dialogue
		/// with Intro_18.
		/// </summary>
		public void Crashers_TutorialStateEntry_OnStoryLoaded()
		{
			var getResult = UpgradeState.StoryOverlay;
			StoryUI = getResult;
			getResult = UpgradeState.StoryOverlay;
			getResult.HideStoryOverlay();
			var uI_Topbar = UpgradeState.ActiveTopbarUI;
			TopbarUI = uI_Topbar;
			UpgradeState.DisableTopBar();
			var canvasGroup = UpgradeState.LockScreen(UpgradeScreen);
			CanvasGroup = canvasGroup;
			StoryUI.ShowCharacterLeft(@"Char_Cleaver", @"Cleaver_Driver", @"Intro_18_Mentor");
			StoryUI.OnContinuClicked += Crashers_StoryOverlay_OnContinuClicked;
		}


		/// <summary>
		/// UpgradeState must be set first. The OnStoryLoaded handler stays attached until
		/// UnsubscribeEvents.
		/// </summary>
		public void SubscribeEvents()
		{
			UpgradeState.OnUpgradeTutorialIsReady += Crashers_UpgradeStateEntry_OnUpgradeTutorialIsReady;
			UpgradeState.OnStoryLoaded += Crashers_TutorialStateEntry_OnStoryLoaded;
		}


		public void UnsubscribeEvents()
		{
			UpgradeState.OnUpgradeTutorialIsReady -= Crashers_UpgradeStateEntry_OnUpgradeTutorialIsReady;
			UpgradeState.OnStoryLoaded -= Crashers_TutorialStateEntry_OnStoryLoaded;
		}


		private IEnumerator Crashers_UpgradeStateEntry_OnUpgradeTutorialIsReady_Co(UI_Hideout_Upgrade obj)
		{
			UpgradeTutorialReadyRoutine routine = new UpgradeTutorialReadyRoutine();
			routine.owner = this;
			routine.obj = obj;
			return routine;
		}


		public CarUpgradeIntro()
		{
			ExecutionStack = new Stack<int>();
		}

		/// <summary>
		/// Same two-state enumerator as ZoneSelectReadyRoutine. State 0 claims the tutorial, stores
		/// the screen and yields the story overlay load; state 1 ends the routine.
		/// </summary>
		private sealed class UpgradeTutorialReadyRoutine : IEnumerator
		{
			internal int state;
			internal object current;
			internal CarUpgradeIntro owner;
			internal UI_Hideout_Upgrade obj;
			internal string entryName;
			internal bool tutorialStarted;
			internal UI_Topbar topbar;
			internal YieldInstruction storyLoad;

			public UpgradeTutorialReadyRoutine()
			{
			}


			public void Reset()
			{
			}
			object System.Collections.IEnumerator.Current
			{
				get
				{
					return current;
				}
			}

			public bool MoveNext()
			{
				if (state != 0)
				{
					return false;
				}
				// Detached first so the tutorial start is attempted only once.
				owner.UpgradeState.OnUpgradeTutorialIsReady -= owner.Crashers_UpgradeStateEntry_OnUpgradeTutorialIsReady;
				entryName = owner.UpgradeState.name;
				tutorialStarted = owner.UpgradeState.SetTutorialRunning(entryName);
				if (!tutorialStarted)
				{
					owner.UpgradeState.TreeFinished();
					return false;
				}
				// Stored only after the claim succeeds, so a refused start leaves UpgradeScreen
				// unset.
				owner.UpgradeScreen = obj;
				topbar = owner.UpgradeState.ActiveTopbarUI;
				owner.TopbarUI = topbar;
				storyLoad = TaskManager.StartRoutine(owner.UpgradeState.Co_LoadStoryOverlay(), @"Crashers.TutorialStateEntry.Co_LoadStoryOverlay");
				current = storyLoad;
				state = 1;
				return true;
			}
		}
	}
}
