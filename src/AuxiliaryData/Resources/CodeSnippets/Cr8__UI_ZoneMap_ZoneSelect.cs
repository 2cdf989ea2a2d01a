/*
 * Screen for choosing a race location and difficulty, which passes ZoneMap's selection changes on
 * to outside listeners through static events. Init subscribes to ZoneMap's race data and
 * difficulty events and publishes the current race data at once, and OnDestroy unsubscribes again.
 * Most properties read straight through to ZoneMap. ShowPUPBankPopup opens the PUP bank popup,
 * registers tutorial elements when that tutorial runs, and acts on which of its first two buttons
 * was clicked when it closes.
 */
using Crashers.GameStates;
using Crashers.PowerUps;
using Foundation;
using Happy.Messages;
using System;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Crashers
{
	public class UI_ZoneMap_ZoneSelect : UIScreen
	{
		#region FIELDS

		[Inject] UserAccount _userAccount;
		[Inject] public ZoneMap ZoneMap;
		[Inject] ITimeProvider TimeProvider;
		[Inject] IPopupSystem PopupSystem;
		[Inject] IHappyMessengerHub MessageHub;

		// Gets simply incremented over time.
		public float TimeSinceScreenActive = 0f;

		public DailyChallengeData[] DailyChallenges;

		#endregion


		#region PROPERTIES

		[FractionEvent]
		public static event Action<RaceData> OnSelectedRaceDataChanged = (raceData) => { };
		[FractionEvent]
		public static event Action OnPUPBankLoaded = () => { };
		[FractionEvent]
		public static event Action<ZoneMap.GrindLocationDifficulty> OnSelectedRaceDifficultyChanged = (difficulty) => { };
		[FractionProperty]
		public bool CurrentCarCanRace { get { return ZoneMap.CurrentCarCanRace; } }
		public UserAccount UserAccount { get { return _userAccount; } }
		public LocationData SelectedLocation { get { return ZoneMap.SelectedRaceLocation; } }
		public float[] OwnershipLevelThresholds { get { return ZoneMap.OwnershipLevelThresholds; } }
		public RaceData CurrentRaceData { get { return ZoneMap.SelectedRaceData; } }
		public ZoneMap.GrindLocationDifficulty CurrentDifficulty { get { return ZoneMap.SelectedDifficulty; } }
		public CarConfig PlayerCurrentCarConfig { get { return ZoneMap.PlayerCurrentCarConfig; } }

		#endregion


		#region METHODS

		[PostInject]
		void Init()
		{
			ZoneMap.OnSelectedRaceDataAvailable += PublishSelectedRaceData;
			ZoneMap.OnSelectedDifficultyChanged += PublishSelectedDifficulty;
			// The subscription only catches later changes, so race data that already exists is
			// published here once.
			if (ZoneMap.SelectedRaceData != null) PublishSelectedRaceData(ZoneMap.SelectedRaceData);
		}
		void Update()
		{
			TimeSinceScreenActive += TimeProvider.DeltaTime;
		}
		void OnDestroy()
		{
			// Removing the handlers stops ZoneMap from calling into a destroyed screen.
			ZoneMap.OnSelectedDifficultyChanged -= PublishSelectedDifficulty;
			ZoneMap.OnSelectedRaceDataAvailable -= PublishSelectedRaceData;
		}
		[FractionFunction]
		public void SelectDifficulty(ZoneMap.GrindLocationDifficulty difficulty)
		{
			ZoneMap.SelectedDifficulty = difficulty;
		}
		void PublishSelectedRaceData(RaceData raceData)
		{
			OnSelectedRaceDataChanged(raceData);
		}
		void PublishSelectedDifficulty(ZoneMap.GrindLocationDifficulty difficulty)
		{
			OnSelectedRaceDifficultyChanged(difficulty);
		}
		public float GetRaceCostForRaceData(RaceData raceData)
		{
			return ZoneMap.GetCurrentCarRaceCostForRaceData(raceData);
		}
		public void ShowPUPBankPopup()
		{
			// Both lambdas capture this value. It stays -1 unless one of the first two buttons was
			// clicked, and a later click overwrites an earlier one.
			int buttonClicked = -1;
			PopupSystem.ShowPopup("PUPBank", popup => {
				var popupPUPBank = popup as UIPopupPUPBank;
				popupPUPBank.SetActualOpponent(UserAccount.SelectedRaceData.Opponent);
				// While this tutorial runs, the popup's arrows and buttons are registered on this
				// screen under their own ids, and the popup's input is locked.
				if (TutorialEntry.IsTheTutorialRunning("ZonemapPowerupBankTutorial")) {
					AddGraphicToScreenElementsList(popupPUPBank.GetScreenElementById("ARROW_TURBO"), "ARROW_TURBO");
					AddGraphicToScreenElementsList(popupPUPBank.GetScreenElementById("ARROW_IF"), "ARROW_IF");
					AddGraphicToScreenElementsList(popupPUPBank.GetScreenElementById("ARROW_TURBO_EQ"), "ARROW_TURBO_EQ");
					AddGraphicToScreenElementsList(popupPUPBank.GetScreenElementById("BTN_TURBO"), "BTN_TURBO");
					AddGraphicToScreenElementsList(popupPUPBank.GetScreenElementById("BTN_TURBO_EQ"), "BTN_TURBO_EQ");
					AddGraphicToScreenElementsList(popupPUPBank.GetScreenElementById("BTN_CONTINUE"), "BTN_CONTINUE");
					popupPUPBank.LockInput();
				}
				popupPUPBank.Buttons[0].onClick.AddListener(() => buttonClicked = 0);
				popupPUPBank.Buttons[1].onClick.AddListener(() => buttonClicked = 1);
				// Raised only after the button listeners are attached.
				OnPUPBankLoaded();
			}, () => {
				// Runs when the popup closes, and only button 0 leads to the topbar call, which is
				// skipped when there is no current topbar.
				switch (buttonClicked)
				{
					case 0:
						if(UI_Topbar.current != null)
							UI_Topbar.current.AddPups(0);
						break;
				}
			});
		}

		/// <summary>
		/// Wraps the graphic in a UIElementObject with the tag as its Id and appends it to the
		/// inherited ScreenElements list.
		/// </summary>
		public void AddGraphicToScreenElementsList(Graphic grp, string tag)
		{
			UIElementObject uiEleObj = new UIElementObject();
			uiEleObj.Id = tag;
			uiEleObj.Element = grp;
			ScreenElements.Add(uiEleObj);
		}

		#endregion
	}
}
