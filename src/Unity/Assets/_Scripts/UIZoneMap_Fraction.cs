/*
 * Drives the zone-map screen from the events raised by UI_ZoneMap. OnEnable subscribes to
 * UI_ZoneMap, the timed-offer refresher, the page drag handler and every UI_Zone, and OnDisable
 * removes each of those subscriptions again. Zone selection runs in a loop: a page snap calls
 * SelectZone, which asks UI_ZoneMap to select the zone, and UI_ZoneMap's OnShowZone then moves the
 * pager and shows only the UI_Zone that matches the selected zone. Pages and zones are linked by a
 * fixed table of five ids. The same events drive the daily-challenge button's highlight and
 * animator state, race button interactivity and the shop specials button.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Happy.Messages;
using Zenject;
using Happy.Audio;
using Crashers;
using Happy.Localization;
using Happy.UI;

namespace Crashers
{
	public class UIZoneMap_Fraction : MonoBehaviour
	{
		[Inject]
		private IUnlockSystem<UnlockId> UnlockSystem;
		[Inject]
		private IAudioController AudioController;
		[Inject]
		private IHappyMessengerHub MessageHub;
		[Inject]
		private UserAccount UserAccount;
		[Inject]
		private TimedOfferDataContainer TimedOfferDataContainer;
		[SerializeField]
		private UI_ShopSpecialsButton ShopSpecialsButton;
		public CanvasGroup RaceButtonOverideGroup;
		public HappyButton RaceButton;
		public HappyButton QuestButton;
		public UI_HighlightStar QuestHighlightStar;
		public List<UI_Zone> UI_Zones = new List<UI_Zone>();
		public Text TxtRaceButtonLabel;
		public UI_ZoneMap UI_ZoneMap;
		public Animator MainAnimator;
		public UI_PageDragSnap ZoneSelectDragHandler;

		/// <summary>
		/// Holds the label color captured in OnEnable, so SetRaceButtonState(true) can restore it
		/// after the red warning color.
		/// </summary>
		private Color RaceBtnResetColor;
		/// <summary>
		/// Holds the last value applied by UpdateShowZoneChanged; it starts false, so a first
		/// request to hide does nothing.
		/// </summary>
		private bool WasShowingZone;
		/// <summary>
		/// Scans UI_Zones for the entry whose ZoneInfo id equals UI_ZoneMap's selected zone and
		/// skips entries with no ZoneInfo yet; it yields null when nothing matches.
		/// </summary>
		private UI_Zone ActiveZoneUI
		{
			get { 
				foreach (var zone in UI_Zones)
				{
					if (zone.ZoneInfo != null && zone.ZoneInfo.ZoneId == UI_ZoneMap.CurrentlySelectedZone.ZoneId)
					{
						return zone;
					}
				}
				return null;
			}
		}

		/// <summary>
		/// These start as "all completed, none claimable", so Update treats the quest button as
		/// finished until UpdateDailyChallengeButtonState has evaluated real quests.
		/// </summary>
		private bool AreAllDailyQuestsCompleted = true;
		private bool AreDailyQuestsClaimable;
		public GameObject InputBlocker;

		/// <summary>
		/// While the feature is locked, the button is just deactivated. Otherwise the flags are
		/// recomputed and one of three looks is chosen: highlighted (claimable quests or new
		/// challenges), disabled (all completed) or normal. The highlight star and Attention are
		/// then set separately.
		/// </summary>
		private void UpdateDailyChallengeButtonState()
	    {
			if(!UnlockSystem.IsUnlocked(UnlockId.DailyChallengeButton)) 
			{
				QuestButton.gameObject.SetActive(false);
			} 
			else 
			{
				QuestButton.Attention = false;
				AreAllDailyQuestsCompleted = true;
				AreDailyQuestsClaimable = false;
				// With an empty quest list, the flags end as all completed and none claimable, so
				// the button takes the disabled look.
				foreach (var quest in UI_ZoneMap.DailyQuests)
				{
					if (quest.IsCompleted && !quest.IsCollected)
					{
						AreDailyQuestsClaimable = true;
					}
					if (!quest.IsCompleted)
					{
						AreAllDailyQuestsCompleted = false;
					}
				}
				// UserAccount.HasNewDailyChallenges is checked here, but the star below uses
				// UI_ZoneMap.HasNewDailyChallenges.
				if (AreDailyQuestsClaimable || UserAccount.HasNewDailyChallenges)
				{
					QuestButton.Highlight(true);
				} 
				else if (AreAllDailyQuestsCompleted)
				{
					if (QuestButton.IsHighlighted) 
					{
						QuestHighlightStar.Hide();
						QuestButton.Attention = false;
						QuestButton.Unhighlight();
					}
					QuestButton.animator.SetTrigger("Disabled");
				} 
				else 
				{
					if (QuestButton.IsHighlighted) 
					{
						QuestButton.Unhighlight();
					}
					QuestButton.animator.SetTrigger("Normal");
				}
				// The star is hidden first and shown again only when new challenges exist. Even
				// then, while any popup is open, a highlighted button loses both its star and its
				// highlight.
				QuestHighlightStar.Hide();
				if (UI_ZoneMap.HasNewDailyChallenges) {
					QuestHighlightStar.Show();
					if (UI_ZoneMap.PopupsOpen > 0 && QuestButton.IsHighlighted)
					{
						QuestHighlightStar.Hide();
						QuestButton.Attention = false;
						QuestButton.Unhighlight();
					}
				}
				else 
				{
					// Attention was reset to false at the top, so it becomes true again only when
					// no popup is open and some quest is completed but not yet collected.
					if (UI_ZoneMap.PopupsOpen <= 0)
					{
						foreach (var quest in UI_ZoneMap.DailyQuests)
						{
							if (quest.IsCompleted && !quest.IsCollected)
							{
								QuestButton.Attention = true;
								break;
							}
						}
					}
				}
			}
	    }

	    /// <summary>
	    /// ConnectEvents runs first so that the InputBlocker is handed to ZoneMap and the zone is
	    /// shown with handlers already attached. ShowZone is called with instant=true, which jumps
	    /// the pager straight to the page and skips the back-button highlight that the event path
	    /// adds.
	    /// </summary>
	    private void OnEnable()
		{
			ConnectEvents();

			InputBlocker.SetActive(false);
			UI_ZoneMap.ZoneMap.InputBlocker = InputBlocker;

			MainAnimator.SetBool("DistrictInfo", true);
			RaceBtnResetColor = TxtRaceButtonLabel.color;
			ShowZone(UI_ZoneMap.CurrentlySelectedZone, true);
	        AudioController.PlayMusic(AudioItems.Crashers_Menu_DaveUnlimited, false);
		}

	    /// <summary>
	    /// Each zone is placed in the UI_Zones slot given by ZoneIdToIndex, so UI_Zones must follow
	    /// the table order. An id outside the five maps to -1, which is not a valid list index.
	    /// </summary>
	    private void InitZoneUIs()
	    {
	        foreach (var zone in UI_ZoneMap.AllZones)
	        {
	            UI_Zones[ZoneIdToIndex(zone.Value.ZoneId)].SetZoneInfo(zone.Value, UI_ZoneMap.GetZoneCashBonusAvailable(zone.Value.ZoneId, zone.Value.CurrentOwnership), UI_ZoneMap.GetZoneCashBonusAmount(zone.Value.ZoneId));
	        }

			// Reapplies the current race location so that the freshly filled zone UI marks it.
			HandleNewRaceLocation(UI_ZoneMap.CurrentRaceLocation);
	    }

		private void UI_ZoneMap_OnNewDailyChallengeDataAvailable()
	    {
			UpdateDailyChallengeButtonState();
	    }

	    private void OnDisable()
	    {
	        DisconnectEvents();
	    }

	    private void ConnectEvents()
	    {
			UI_ZoneMap.OnShowZone += ShowZone;
			UI_ZoneMap.OnSelectedRaceLocationChanged += HandleNewRaceLocation;

			UI_ZoneMap.OnPopupCloseOpen += UpdateDailyChallengeButtonState;

			UI_ZoneMap.OnZoneDataAvailable += InitZoneUIs;

	        UI_ZoneMap.GoToPowerUPs += GoToPowerups;

			UI_ZoneMap.OnDailyQuestsReceived += UI_ZoneMap_OnNewDailyChallengeDataAvailable;
			UI_ZoneMap.OnRaceDataChanged += UpdateRaceButton;
			UI_ZoneMap.OnDailyChallengeBtnInteractableChanged += UpdateDailyChallengeBtnInteracability;
			UI_ZoneMap.OnRaceBtnInteractableChanged += UpdateRaceBtnInteracability;
			UI_ZoneMap.OnRaceBtnOverrideInteractableChanged += UpdateRaceBtnOverrideInteracability;
			UI_ZoneMap.OnPlayerCarHasNotEnoughHealthStateChanged += SetRaceButtonState;
			TimedOfferDataContainer.TimedOfferRefresher.OnTimedOffersReceived += RefreshTimedOffers;
			// Applies the cached offer results right away, so the specials button is correct
			// before the next refresh arrives.
			RefreshTimedOffers(TimedOfferDataContainer.UpdatedTimedOffers);

			ZoneSelectDragHandler.OnSnapToPage += SelectZone;

			UI_ZoneMap.OnShowZoneContentChanged += UpdateShowZoneChanged;

			UI_ZoneMap.UnlockPurchasableCarTutorial += UnlockRaceLocation;

			for (int i = 0; i < UI_Zones.Count; ++i)
			{
				UI_Zones[i].ConnectEvents();
			}
	    }

	    private void DisconnectEvents()
	    {
			UI_ZoneMap.OnShowZone -= ShowZone;
			UI_ZoneMap.OnSelectedRaceLocationChanged -= HandleNewRaceLocation;

			UI_ZoneMap.OnPopupCloseOpen -= UpdateDailyChallengeButtonState;

			UI_ZoneMap.OnZoneDataAvailable -= InitZoneUIs;

			UI_ZoneMap.OnDailyChallengeBtnInteractableChanged -= UpdateDailyChallengeBtnInteracability;

	        UI_ZoneMap.GoToPowerUPs -= GoToPowerups;

			UI_ZoneMap.OnDailyQuestsReceived -= UI_ZoneMap_OnNewDailyChallengeDataAvailable;
			UI_ZoneMap.OnRaceDataChanged -= UpdateRaceButton;
			ZoneSelectDragHandler.OnSnapToPage -= SelectZone;
			UI_ZoneMap.OnShowZoneContentChanged -= UpdateShowZoneChanged;
			UI_ZoneMap.OnRaceBtnOverrideInteractableChanged -= UpdateRaceBtnOverrideInteracability;
			UI_ZoneMap.OnRaceBtnInteractableChanged -= UpdateRaceBtnInteracability;
			UI_ZoneMap.OnPlayerCarHasNotEnoughHealthStateChanged -= SetRaceButtonState;
			TimedOfferDataContainer.TimedOfferRefresher.OnTimedOffersReceived -= RefreshTimedOffers;
			UI_ZoneMap.UnlockPurchasableCarTutorial -= UnlockRaceLocation;

			for (int i = 0; i < UI_Zones.Count; ++i)
			{
				UI_Zones[i].DisconnectEvents();
			}
	    }

		public void GoToPowerups()
		{
			if(UI_Topbar.current != null)
				UI_Topbar.current.AddPups(0);
		}

		/// <summary>
		/// Cooldowns tick every frame, even while the quest button is inactive. Only the Disabled
		/// trigger further down depends on the button.
		/// </summary>
		void Update()
		{
			UpdateCooldownTimes();
			if(!QuestButton.isActiveAndEnabled)
				return;
			if(!QuestButton.animator.isActiveAndEnabled)
				return;
			// Re-fires Disabled while all quests are done and none is claimable. The
			// selected-state check stops it from firing again once the button is already disabled,
			// and the intro tutorial is excluded.
			if(AreAllDailyQuestsCompleted && !AreDailyQuestsClaimable && QuestButton.GetAnimationSelectedState != QuestButton.animationTriggers.disabledTrigger && !TutorialEntry.IsTheTutorialRunning("DailyChallengeIntro")) 
			{
				QuestButton.animator.SetTrigger("Disabled");
			}
		}

		private void UpdateCooldownTimes()
		{
			foreach (var zone in UI_Zones)
			{
				zone.UpdateCooldownTimes();
			}
		}

		private void HandleNewRaceLocation(LocationData locationData)
		{
			if(ActiveZoneUI != null)
				ActiveZoneUI.SelectRacelocation(locationData);
		}

		/// <summary>
		/// Converts a pager index to a zone id, for example 2 gives "Cruiser".
		/// </summary>
		public void SelectZone(int zoneIndex)
		{
			string zoneId = IndexToZoneId(zoneIndex);
			var zoneInfo = UI_ZoneMap.AllZones[zoneId];
			// Does nothing while no zone is selected, or when the snapped page is already the
			// selected zone, such as after ShowZone has moved the pager there.
			if(UI_ZoneMap.CurrentlySelectedZone != null && UI_ZoneMap.CurrentlySelectedZone.ZoneId != zoneInfo.ZoneId) 
			{
				SelectZone(zoneInfo);
			}
		}

		/// <summary>
		/// Locked zones are still selected; the requirement popup is shown in addition, using the
		/// zone's weight class.
		/// </summary>
		public void SelectZone(ZoneInfo zoneInfo)
		{
			if(zoneInfo.Unlocked)
			{
	            UI_ZoneMap.SelectZone(zoneInfo.ZoneId);
	        }
			else 
			{
				UI_ZoneMap.SelectZone(zoneInfo.ZoneId);
				UI_ZoneMap.ShowZoneRequirementNotFulfilledPopup(zoneInfo.GetWeightClassType());
			}
		}

		private void ShowZone(ZoneInfo zone)
		{
			UI_Topbar.current.BackButtonHighlight.ShowAvailableUpgradeHighlight();
			ShowZone(zone, false);
		}

	    /// <summary>
	    /// The pager is moved only if it is on a different page, so an instant call on the current
	    /// page has no effect on it.
	    /// </summary>
	    private void ShowZone(ZoneInfo zone, bool instant)
	    {
			var index = ZoneIdToIndex(zone.ZoneId);
			if(ZoneSelectDragHandler.CurrentPage != index) 
			{
				ZoneSelectDragHandler.SelectPage(index, instant);
			}
			
			// The zone UI to show comes from UI_ZoneMap's current selection, not from the zone
			// argument. If nothing matches, every zone is hidden and its race location is cleared.
			var zoneUI = ActiveZoneUI;
			foreach (var z in UI_Zones)
			{
				if (z == zoneUI)
				{
					z.Show();
				}  
				else {
					z.SelectRacelocation(null);
					z.Hide();
				}
			}
	    }

		/// <summary>
		/// This is the inverse of ZoneIdToIndex ("Heavy" is 3 and 3 is "Heavy"). Indexes outside 0
		/// to 4 return an empty string.
		/// </summary>
		public static string IndexToZoneId(int index)
		{
			switch(index) {
				case 0: return "Light";
				case 1: return "Middle";
				case 2: return "Cruiser";
				case 3: return "Heavy";
				case 4: return "Superheavy";
			}
			return string.Empty;
		}

		public static int ZoneIdToIndex(string zoneId)
		{
			switch(zoneId) {
				case "Light": return 0;
				case "Middle": return 1;
				case "Cruiser": return 2;
				case "Heavy": return 3;
				case "Superheavy": return 4;
			}
			return -1;
		}

		/// <summary>
		/// A false state tints the label red; true restores the color captured in OnEnable.
		/// </summary>
		private void SetRaceButtonState(bool newState)
		{
			if(!newState)
			{
				TxtRaceButtonLabel.color = new Color(1,0,0);
			} 
			else 
			{
				TxtRaceButtonLabel.color = RaceBtnResetColor;
			}
		}

		/// <summary>
		/// UpdateRaceBtnInteracability also writes RaceButton.interactable, so whichever of the two
		/// events comes last wins.
		/// </summary>
		private void UpdateRaceButton(RaceData raceData)
		{
			RaceButton.interactable = raceData != null;
		}

		/// <summary>
		/// A change that arrives while the button is inactive is dropped, not queued.
		/// </summary>
		private void UpdateDailyChallengeBtnInteracability(bool interactability)
		{
			if(!QuestButton.isActiveAndEnabled)
				return;
			// A locked button is forced off, unless the intro tutorial is running, in which case
			// the requested value passes through.
			if(!UnlockSystem.IsUnlocked(UnlockId.DailyChallengeButton) && !TutorialEntry.IsTheTutorialRunning("DailyChallengeIntro"))
			{
				QuestButton.interactable = false;
			} 
			else 
			{
				QuestButton.interactable = interactability;
			}
		}

		/// <summary>
		/// Acts only on a change. When no zone UI is active it returns before recording the value,
		/// so the same request is applied on a later call.
		/// </summary>
		private void UpdateShowZoneChanged(bool showZone)
		{	
			if(WasShowingZone != showZone)
			{
				UI_Zone zone = ActiveZoneUI;
				if (zone == null)
				{
					return;
				}

				if (showZone)
				{
					zone.Show();	
				}
				else
				{
					zone.Hide();	
				}

				WasShowingZone = showZone;
			}
		}

		/// <summary>
		/// When true, the group ignores the interactable and raycast settings of its parent
		/// CanvasGroups, so the race button can stay usable inside a blocked parent.
		/// </summary>
		private void UpdateRaceBtnOverrideInteracability(bool interactability)
		{
			RaceButtonOverideGroup.ignoreParentGroups = interactability;
		}

		private void UpdateRaceBtnInteracability(bool interactability)
		{
			RaceButton.interactable = interactability;
		}

		/// <summary>
		/// Checks offers in order of priority. A shop offer needs more than 5 seconds left: with 6
		/// it is shown, with 5 the code falls through to the boss offer, which is shown with no
		/// offer id. With neither, the button is hidden. UI_ZoneMap.IsSpecialOfferAvailable follows
		/// the outcome in every case.
		/// </summary>
		private void RefreshTimedOffers(TimedOfferRefreshResults results)
		{
			if(results != null && results.IsShopOfferAvailable && results.ShortestShopOfferDurationSeconds > 5) 
			{
	            UpdateShopSpecialButton(results.ShortestShopOfferDurationSeconds, results.ShortestShopOfferId);
				UI_ZoneMap.IsSpecialOfferAvailable = true;
			} 
			else if(UserAccount.HasValidBossOffer()) 
			{
				UpdateShopSpecialButton(UserAccount.BossOffer.RemainingTime, string.Empty);
	            UI_ZoneMap.IsSpecialOfferAvailable = true;
	        } 
			else 
			{
				ShopSpecialsButton.Hide();
				UI_ZoneMap.IsSpecialOfferAvailable = false;
			}
		}

	    private void UpdateShopSpecialButton(int durationInSeconds, string offerId)
	    {
	        ShopSpecialsButton.Show();
	        ShopSpecialsButton.ShowDuration(durationInSeconds);
	        ShopSpecialsButton.ShowHighlightStar(offerId);
	    }

	    public void DeselectRaceLocation()
	    {
	        UI_ZoneMap.DeselectRace();
	    }

	    /// <summary>
	    /// Multiplayer locations are blocked only by ZoneIsLocked; with any other error value they
	    /// are still selected, unless the multiplayer tutorial is running, in which case nothing
	    /// happens.
	    /// </summary>
	    public void SelectRaceLocation(LocationData locationData, RaceLocationUnlockErrorType unlockError)
	    {
			if(locationData.Type == LocationData.LocationType.Multiplayer)
			{
				if(unlockError == RaceLocationUnlockErrorType.ZoneIsLocked) 
				{
					UI_ZoneMap.ShowMultiplayerRequirementsNotMetPopup(locationData.LockedLocalizationId);
				} 
				else if(!TutorialEntry.IsTheTutorialRunning("ZoneMapMultiplayerTutorial")) 
				{
					UI_ZoneMap.SelectRaceCode(locationData.Id);
				}
			} 
			else if(locationData.Type == LocationData.LocationType.DailyChallenge) 
			{
				Debug.LogError("DailyChallenge should no longer be available as a RaceLocation", this);
			} 
			else if(unlockError == RaceLocationUnlockErrorType.CarNotOwned) 
			{
				// The popup names the car that the selected zone assumes for this location.
				string assumedCarID = UI_ZoneMap.CurrentlySelectedZone.getAssumedCarId(locationData.Id);
				UI_ZoneMap.ShowCarRequirementNotFulfilledPopup(locationData.UnlockedLocalizationId, assumedCarID);
			}
			else if(unlockError == RaceLocationUnlockErrorType.CountdownNotFinished)
			{
				UI_ZoneMap.ShowCooldownNotFinishedPopup();
			}
	        else if (unlockError == RaceLocationUnlockErrorType.ZoneIsLocked)
	        {
				// The grinder location gets its own popup; other locked locations show the
				// specific-requirements popup with the assumed car.
				if(locationData.Id == "GrindLocation")
				{
					UI_ZoneMap.ShowGrinderRequirementsNotMetPopup(locationData.LockedLocalizationId, locationData.Id);
				} 
				else 
				{
					string assumedCarID = UI_ZoneMap.CurrentlySelectedZone.getAssumedCarId(locationData.Id);
					UI_ZoneMap.ShowSpecificRequirementsNotMetPopup(locationData.LockedLocalizationId, assumedCarID);
				}
	        }
			else
			{
				// Reached when the error value matches none of the cases above, and the race is
				// selected.
				UI_ZoneMap.SelectRaceCode(locationData.Id);
			}
	    }

		public void SelectLocation(int index)
		{
	        UI_ZoneMap.SelectRace(index);
		}

		/// <summary>
		/// Sets up a tutorial step. It always unlocks "Eagle" as not-seen, whatever the carId
		/// argument is, and freezes paging and the shop button. Nothing here turns them back on.
		/// </summary>
		private void UnlockRaceLocation(string carId)
		{
			UserAccount.UnlockedCars.SetCarUnlockState("Eagle", UnlockedCars.CarUnlockState.UNLOCKED_NOTSEEN);
			var zone = UI_Zones[0];

			ZoneSelectDragHandler.AllowDragging = false;
			ZoneSelectDragHandler.AllowChangingPages = false;
			ShopSpecialsButton.GetComponent<HappyButton>().interactable = false;

			// Only the first zone's locations are touched. A "Specific" location whose assumed car
			// equals carId is shown unlocked with a star, and every other location is locked and
			// made non-interactable.
			foreach (var location in zone.UI_RaceLocations)
			{
				if(location.LocationData.Id.Contains("Specific"))
				{
					string assumedCarID = location.ZoneInfo.getAssumedCarId(location.LocationData.Id);
					if(assumedCarID == carId)
					{
						location.ButtonStateAnimator.SetBool("Locked", false);
						location.HighlightStar.Show();
					} 
					else 
					{
						location.ButtonStateAnimator.SetBool("Locked", true);
						location.Button.interactable = false;
					}
				} 
				else 
				{
					location.ButtonStateAnimator.SetBool("Locked", true);
					location.Button.interactable = false;
				}
			}
		}
	}
}
