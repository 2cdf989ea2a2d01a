/*
 * Drives one race-location button on a zone map: assigning LocationData fills the background
 * sprites, icon and localized titles, sets the button animator's "Locked" flag, re-applies
 * visibility and picks a highlight star. GetUnlockState is the shared gate: CheckZoneUnlocks tests
 * the location's unlock list, then per-type rules add challenged, car-ownership and cooldown
 * results. Visibility, selection, the star and the lock animation all read that result.
 * SelectRaceLocation reports the choice and, for grind and multiplayer, publishes a "seen" unlock
 * and may jump to the Arena state. SetupCooldown and UpdateCooldown must be called from outside to
 * run the cooldown animation, label and countdown-finished callback.
 */
using Zenject;
using Crashers.GameStates.Menu;
using Happy;
using Happy.Localization;
using Happy.Messages;
using Happy.UI;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Crashers
{
	public class UI_RaceLocation : MonoBehaviour
	{
		[Inject]
		private UserAccount					UserAccount;
		[Inject]
		private IAudioController			AudioController;
		[Inject]
		private IUnlockSystem<UnlockId>		UnlockSystem;
        [Inject]
        private IHappyMessengerHub          MessengerHub;

        /// <summary>
        /// Holds the subscription made in SetLocationData; handleStateEnteredMessage unsubscribes
        /// with it and clears it to null.
        /// </summary>
        private HappyMessageSubscriptionToken zoneSelectEntryToken;

        /// <summary>
        /// Starts as an empty delegate, so SelectRaceLocation can invoke it when no listener has
        /// been added.
        /// </summary>
        public System.Action<LocationData, RaceLocationUnlockErrorType> OnRaceLocationSelected = delegate (LocationData locationData, RaceLocationUnlockErrorType unlockErrorType) { };
		public System.Action OmCountdownFinished = delegate() {};
		public Animator MainAnimator				= null;
        public Animator ButtonStateAnimator;
        public HappyButton Button                   = null;
		public GameObject TitleGroup				= null;
		public HappySpriteSelector IconSelector		= null;
		public HappyText CooldownLabel				= null;
		public UI_HighlightStar HighlightStar		= null;

		public List<LocalizedText> LocationNameTexts			= new List<LocalizedText>();
		public List<HappySpriteSelector> LocationSpriteSelectors	= new List<HappySpriteSelector>();

		/// <summary>
		/// Makes SetupCooldown switch the "Cooldown" animator flag on only once, and lets
		/// UpdateCooldown switch it off and show the star only once.
		/// </summary>
		private bool AnimatorCooldownActive = false;
		
		public ZoneInfo ZoneInfo;
		private bool _Selected = false;
		/// <summary>
		/// Touches the button only when the value actually changes, so assigning the current state
		/// again sends no extra Highlight or Unhighlight call.
		/// </summary>
		public bool Selected
		{
			get { return _Selected; }
			set
			{
				if(_Selected != value)
				{
					_Selected = value;

					if(_Selected)
						Button.Highlight(true);
					else
						Button.Unhighlight();
				}
			}
		}
		
		private LocationData _LocationData;
		/// <summary>
		/// Assigning a value equal to the current one under != is ignored, so the setup in
		/// SetLocationData does not run again.
		/// </summary>
		public LocationData LocationData
		{
			get { return _LocationData;}
			set
			{
				if(_LocationData != value)
					SetLocationData(value);
			}
		}

		/// <summary>
		/// Remaining lock time from the previous UpdateCooldown call, in TimeProvider.UnixTimeUTC
		/// units; a positive value means the last call still saw time left.
		/// </summary>
		private long LastIterationRestTime;
		
		/// <summary>
		/// Hiding first matters because the grind and multiplayer helpers only ever call Show; ids
		/// not listed in the switch leave the star hidden.
		/// </summary>
		private void ShowHighlightStar(LocationData locationData)
		{
			HighlightStar.Hide();

			switch(locationData.Id)
			{
				case "SpecificLocation1":
				case "SpecificLocation2":
				case "SpecificLocation3":
					{
						UnlockedCarHighlight(locationData.Id);
						break;
					}
				case "GrindLocation":
					{
						GrindHightlight(ZoneInfo.WeightClass, locationData.Id);
						break;
					}
				case "MainLocation":
					{
						CampaignHightlight(ZoneInfo.WeightClass, locationData.Id);
						break;
					}
				case "MultiplayerLocation":
					{
						MultiplayerHightlight(ZoneInfo.WeightClass, locationData.Id);
						break;
					}
				case "SpecialLocation":
					{
						HighlightStar.Show();
						break;
					}
			}
        }
		
		/// <summary>
		/// Maps a weight class and location id to the unlock that records the location as seen,
		/// e.g. ("Middle", "MultiplayerLocation") gives MiddleweightMultiplayerLocation; an unknown
		/// pair logs an error and returns FirstInstall.
		/// </summary>
		private UnlockId IdSeen(string weightClass, string locationType)
		{
			UnlockId id = UnlockId.FirstInstall;
			
			switch(weightClass)
			{
				case "Light":
				{
					switch(locationType)
					{
						case "GrindLocation":
							id = UnlockId.LightweightGrindLocation;
							break;
						case "MainLocation":
							id = UnlockId.LightweightCampaignLocation;
							break;
						case "MultiplayerLocation":
							id = UnlockId.LightweightMultiplayerLocation;
							break;
						default:
							Debug.LogError("LocationType were not found! [" + locationType + "]");
							break;
					}
					break;
				}
				case "Middle":
				{
					switch(locationType)
					{
						case "GrindLocation":
							id = UnlockId.MiddleweightGrindLocation;
							break;
						case "MainLocation":
							id = UnlockId.MiddleweightCampaignLocation;
							break;
						case "MultiplayerLocation":
							id = UnlockId.MiddleweightMultiplayerLocation;
							break;
						default:
							Debug.LogError("LocationType were not found! [" + locationType + "]");
							break;
					}
					break;
				}
				case "Cruiser":
				{
					switch(locationType)
					{
						case "GrindLocation":
							id = UnlockId.CruiserweightGrindLocation;
							break;
						case "MainLocation":
							id = UnlockId.CruiserweightCampaignLocation;
							break;
						case "MultiplayerLocation":
							id = UnlockId.CruiserweightMultiplayerLocation;
							break;
						default:
							Debug.LogError("LocationType were not found! [" + locationType + "]");
							break;
					}
					break;
				}
				case "Heavy":
				{
					switch(locationType)
					{
						case "GrindLocation":
							id = UnlockId.HeavyweightGrindLocation;
							break;
						case "MainLocation":
							id = UnlockId.HeavyweightCampaignLocation;
							break;
						case "MultiplayerLocation":
							id = UnlockId.HeavyweightMultiplayerLocation;
							break;
						default:
							Debug.LogError("LocationType were not found! [" + locationType + "]");
							break;
					}
					break;
				}
				default:
				{
					Debug.LogError("WeightClass were not found! [" + weightClass + "]");
					break;
				}
			}

			return id;
		}
		
		/// <summary>
		/// Maps a weight class and location id to the unlock that opens the mode; only grind and
		/// multiplayer have cases, so "MainLocation" or an unknown class logs an error and returns
		/// FirstInstall.
		/// </summary>
		private UnlockId IdUnlocked(string weightClass, string locationType)
		{
			UnlockId id = UnlockId.FirstInstall;

			switch(weightClass)
			{
				case "Light":
				{
					switch(locationType)
					{
						case "GrindLocation":
							id = UnlockId.LightGrindUnlocked;
							break;
						case "MultiplayerLocation":
							id = UnlockId.LightMultiplayerUnlocked;
							break;
						default:
							Debug.LogError("LocationType were not found! [" + locationType + "]");
							break;
					}

					break;
				}
				case "Middle":
				{
					switch(locationType)
					{
						case "GrindLocation":
							id = UnlockId.MiddleGrindUnlocked;
							break;
						case "MultiplayerLocation":
							id = UnlockId.MiddleMultiplayerUnlocked;
							break;
						default:
							Debug.LogError("LocationType were not found! [" + locationType + "]");
							break;
					}
					break;
				}
				case "Cruiser":
				{
					switch(locationType)
					{
						case "GrindLocation":
							id = UnlockId.CruiserGrindUnlocked;
							break;
						case "MultiplayerLocation":
							id = UnlockId.CruiserMultiplayerUnlocked;
							break;
						default:
							Debug.LogError("LocationType were not found! [" + locationType + "]");
							break;
					}
					break;
				}
				case "Heavy":
				{
					switch(locationType)
					{
						case "GrindLocation":
							id = UnlockId.HeavyGrindUnlocked;
							break;
						case "MultiplayerLocation":
							id = UnlockId.HeavyMultiplayerUnlocked;
							break;
						default:
							Debug.LogError("LocationType were not found! [" + locationType + "]");
							break;
					}
					break;
				}
				default:
				{
					Debug.LogError("WeightClass were not found! [" + weightClass + "]");
					break;
				}
			}

			return id;
		}
		
		/// <summary>
		/// The star shows only while the mode is unlocked but its seen unlock is still locked;
		/// SelectRaceLocation adds the seen unlock, and after that the star stays hidden.
		/// </summary>
		private void GrindHightlight(string weightClass, string locationType)
		{
			UnlockId SeenID	= IdSeen(weightClass, locationType);
			UnlockId UnlockID	= IdUnlocked(weightClass, locationType);

			if(UnlockSystem.IsUnlocked(UnlockID) && UnlockSystem.IsLocked(SeenID))
				HighlightStar.Show();
		}
		
		public void CampaignHightlight(string weightClass, string locationType)
		{
			UnlockId SeenID = IdSeen(weightClass, locationType);

			// The switch replaces SeenID with the district-completed unlock for each known class;
			// an unknown class logs and returns, leaving the star as it was.
			switch (weightClass)
			{
				case "Light":
				{
					SeenID = UnlockId.LightDistrictCompleted; 
					break;
				}
				case "Middle":
				{
					SeenID = UnlockId.MiddleDistrictCompleted;
					break;
				}
				case "Cruiser":
				{
					SeenID = UnlockId.CruiserDistrictCompleted; 
					break;
				}
				case "Heavy":
				{
					SeenID = UnlockId.HeavyDistrictCompleted; 
					break;
				}
				default:
					{
						Debug.LogError("WeightClass were not found!");
						return;
					}
			}

			// Shows the star while the district is not yet completed and ZoneInfo.IsNextRaceNoWay
			// is false, and hides it in every other case.
			if(UnlockSystem.IsLocked(SeenID) && !ZoneInfo.IsNextRaceNoWay())
				HighlightStar.Show();
			else
				HighlightStar.Hide();

		}
		
		private void MultiplayerHightlight(string weightClass, string locationType)
		{
			UnlockId SeenID	= IdSeen(weightClass, locationType);
			UnlockId UnlockID	= IdUnlocked(weightClass, locationType);
			
			if(UnlockSystem.IsUnlocked(UnlockID) && UnlockSystem.IsLocked(SeenID))
				HighlightStar.Show();
		}
		
		/// <summary>
		/// Reads the car that ZoneInfo ties to this location: an unlocked but unseen car (with
		/// UnlockCars open) gets the normal star, a seen car gets the alternate star, and both
		/// clear "Locked"; a car not yet unlocked gets the star only when the location itself has
		/// no unlock error.
		/// </summary>
		private void UnlockedCarHighlight(string locationId )
		{
			string carId	= ZoneInfo.getAssumedCarId(locationId);
			var carState	= UserAccount.UnlockedCars.GetCarUnlockState(carId);

			if(carState == UnlockedCars.CarUnlockState.UNLOCKED_NOTSEEN  && UnlockSystem.IsUnlocked(UnlockId.UnlockCars))
			{
				HighlightStar.Show();
				ButtonStateAnimator.SetBool("Locked", false);
			}
			else if (carState == UnlockedCars.CarUnlockState.UNLOCKED_SEEN)
			{
				HighlightStar.ShowAlternate();
				ButtonStateAnimator.SetBool("Locked", false);
			}
			else if (carState == UnlockedCars.CarUnlockState.NOT_UNLOCKED && GetUnlockState() == RaceLocationUnlockErrorType.None)
			{
				HighlightStar.Show();
			}
		}

		/// <summary>
		/// The field is stored before the null check, so assigning null clears the data but leaves
		/// sprites, texts and animator as they were.
		/// </summary>
		private void SetLocationData(LocationData locationData)
		{	
			_LocationData = locationData;

			if(locationData == null)
				return;

			SetBackgroundImages(locationData.BgImgId);

			string iconId = locationData.ImgId;
			// Computed once up front; every later step in this method reuses the same unlock
			// state.
			RaceLocationUnlockErrorType unlockErrorType = GetUnlockState();

			switch(locationData.Type)
			{
				case LocationData.LocationType.Campaign:
				{
					CampaignLocationData campaignLocationData = locationData as CampaignLocationData;
					// A campaign shows the icon of the step at its current Progression index
					// instead of the location's own ImgId.
					iconId = campaignLocationData.Campaign[campaignLocationData.Progression].ImgId;

					break;
				}
				case LocationData.LocationType.Difficulty:
				{
					if (locationData.Id.Contains("Specific"))
					{
						if (UnlockErrorTypeIsSuccessful(unlockErrorType))
						{ 
							// No logic here
						}
						else
						{
							ButtonStateAnimator.SetBool("Locked", true);
						}
					}
					break;
				}
				default:
					break;
			}

			// Runs after the type switch, so a zone lock sets "Locked" for every location type,
			// not only difficulty ones.
			if(unlockErrorType == RaceLocationUnlockErrorType.ZoneIsLocked)
			{
                ButtonStateAnimator.SetBool("Locked", true);
			}

            IconSelector.IconId = iconId;

			foreach(var locationName in LocationNameTexts)
			{
				if(locationName != null)
					locationName.SetTextId(locationData.RaceTitleId);
			}

            // Each call makes a new subscription and overwrites the token; the handler only
            // unsubscribes the one held last.
            zoneSelectEntryToken = MessengerHub.Subscribe<ZoneMapZoneSelectEnteredMessage>(handleStateEnteredMessage);
            // Runs after the data is stored, so CanBeVisible judges the new location; the star is
            // picked last, after visibility.
            UpdateShowState();
			ShowHighlightStar(locationData);
		}

		/// <summary>
		/// False for missing data or a ZoneIsNotVisible result; a special location is visible only
		/// once Challenged. GetUnlockState throws for an unhandled location type, and that
		/// exception reaches Show.
		/// </summary>
		private bool CanBeVisible
		{
			get
			{
				if(LocationData == null)
					return false;

				RaceLocationUnlockErrorType unlockState = GetUnlockState();
				
				if(unlockState == RaceLocationUnlockErrorType.ZoneIsNotVisible)
					return false;

				if(LocationData.Type == LocationData.LocationType.Special)
				{
					SpecialLocationData special = LocationData as SpecialLocationData;
					return special.Challenged;
				}

				return true;
			}
		}

		bool IsShown = false;
		
		/// <summary>
		/// Re-applies the last requested state through Show or Hide, so new data re-checks
		/// CanBeVisible.
		/// </summary>
		private void UpdateShowState()
		{
			if(IsShown)
				Show();
			else
				Hide();
		}

		public void Show()
		{
			// When visibility is refused, IsShown and the animator are left unchanged.
			if(CanBeVisible == false)
				return;
			
			IsShown = true;
			MainAnimator.SetBool("In", true);
		}

        private void handleStateEnteredMessage(ZoneMapZoneSelectEnteredMessage message)
        {
            MessengerHub.Unsubscribe<ZoneMapZoneSelectEnteredMessage>(zoneSelectEntryToken);
            zoneSelectEntryToken = null;
        }

        public void Hide()
		{
			IsShown = false;
			MainAnimator.SetBool("In", false);
		}

		private void SetBackgroundImages(string backgroundImgId)
		{
			foreach(var imgSelector in LocationSpriteSelectors)
			{
				if(imgSelector != null)
					imgSelector.SetInstant(backgroundImgId);
			}
		}
		
		public void SelectRaceLocation()
		{
			// The listener always gets the current unlock state first, including a locked one; the
			// rest of this method only affects grind and multiplayer ids.
			OnRaceLocationSelected(LocationData, GetUnlockState());

			if (LocationData.Id == "GrindLocation" || LocationData.Id == "MultiplayerLocation")
			{
				UnlockId SeenID = IdSeen(this.ZoneInfo.WeightClass, this.LocationData.Id);
				UnlockId UnlockID = IdUnlocked(this.ZoneInfo.WeightClass, this.LocationData.Id);

				// Marks the mode as seen by publishing a persistent-unlock add named after the
				// seen UnlockId, which stops GrindHightlight and MultiplayerHightlight from
				// showing the star later.
				if(UnlockSystem.IsUnlocked(UnlockID) && UnlockSystem.IsLocked(SeenID))
				{
                    MessengerHub.Publish(new ChangePersistentUnlockMsg(this, SeenID.ToString(), ChangePersistentUnlockMsg.PersistentUnlockChangeType.Add));
                }

				if (this.LocationData.Id == "MultiplayerLocation")
				{
					if(UnlockSystem.IsUnlocked(UnlockID))
					{
                        // While this tutorial runs, the jump to the Arena is skipped and only the
                        // selection callback and seen-marking above take effect.
                        if (TutorialEntry.IsTheTutorialRunning("ZoneMapMultiplayerTutorial"))
                        {
                            return;
                        }

                        // These static fields are set before the state change is published, so the
                        // zone map can restore this zone and location.
                        ZoneMapState.PreSelectedZoneId = ZoneInfo.ZoneId;
                        ZoneMapState.PreSelectedRaceLocation = LocationData;

                        MessengerHub.Publish(new GotoGSMState<MenuStateId>(this, MenuStateId.Arena, false, false));
                    }
				}
			}
		}

		public void SetupCooldown()
		{
			// Switches from the locked look to the cooldown look only while LockedUntil is still
			// in the future, and only once until UpdateCooldown ends the cooldown.
			if(TimeProvider.UnixTimeUTC < LocationData.LockedUntil && AnimatorCooldownActive == false)
            {
                ButtonStateAnimator.SetBool("Locked", false);
                ButtonStateAnimator.SetBool("Cooldown", true);

                AnimatorCooldownActive = true;
			}
        }

        public void UpdateCooldown()
		{
			// After expiry the countdown callback fires only if the previous call still had time
			// left, and the rest time is then stored as zero or less so it cannot fire again; e.g.
			// LockedUntil 1000: a call at 999 stores 1, a call at 1001 fires and stores -1, and
			// later calls stay silent.
			if(TimeProvider.UnixTimeUTC >= LocationData.LockedUntil)
			{
				if(AnimatorCooldownActive)
				{
					AnimatorCooldownActive = false;
                    ButtonStateAnimator.SetBool("Cooldown", false);
                    HighlightStar.Show();
                }

				if(LastIterationRestTime > 0)
					HandleCountdownFinished();

				LastIterationRestTime = LocationData.LockedUntil - TimeProvider.UnixTimeUTC;
				return;
			}

			LastIterationRestTime = LocationData.LockedUntil - TimeProvider.UnixTimeUTC;

			DateTime lockExpirationDate = TimeProvider.UnixToDateTime(LocationData.LockedUntil);
			// The label uses DateTime.UtcNow, while the expiry test above uses
			// TimeProvider.UnixTimeUTC.
			TimeSpan diffInSeconds		= lockExpirationDate.Subtract(System.DateTime.UtcNow);

			// TimeSpan.Hours excludes whole days, so 1 day 2 h 5 min left is shown as 02:05:00.
			string diffInSecondsString	= string.Format("{0}:{1}:{2}", 
			                                           diffInSeconds.Hours.ToString("00"),
			                                           diffInSeconds.Minutes.ToString("00"), 
			                                           diffInSeconds.Seconds.ToString("00"));

			CooldownLabel.text = diffInSecondsString;
		}
		
		/// <summary>
		/// Unlock-list failures win over type rules; for difficulty locations a specific race
		/// without its car gives CarNotOwned before the cooldown is checked; any type outside the
		/// switch throws NotImplementedException with the type name.
		/// </summary>
		private RaceLocationUnlockErrorType GetUnlockState()
		{
			var unlockState = CheckZoneUnlocks(LocationData.Unlocks);

			if(UnlockErrorTypeIsSuccessful(unlockState) == false)
				return unlockState;

			switch(LocationData.Type)
			{
				case LocationData.LocationType.Special:
	            {
					SpecialLocationData special = LocationData as SpecialLocationData;
					
					if(special.Challenged)
						return RaceLocationUnlockErrorType.AlreadyChallenged;
					
	            	break;
				}
				case LocationData.LocationType.Difficulty:
				{
					bool specialRetryNoCar	= LocationData.Id.Contains("Specific") && ZoneInfo.SpecificRaceUnlocked(LocationData.Id) == false;

					if(specialRetryNoCar)
						return RaceLocationUnlockErrorType.CarNotOwned;

					bool isOnCooldown		= TimeProvider.UnixTimeUTC < LocationData.LockedUntil;
		
					if(isOnCooldown)
		            	return RaceLocationUnlockErrorType.CountdownNotFinished;

					break;
				}
				case LocationData.LocationType.Campaign:
				case LocationData.LocationType.Multiplayer:
				case LocationData.LocationType.DailyChallenge:
				{
					break;
				}
				default:
				{
					throw new System.NotImplementedException(this.LocationData.Type.ToString());
				}
			}

			return RaceLocationUnlockErrorType.None;
		}

#region Zone unlocks
		/// <summary>
		/// An empty list gives None. A missing not-visible unlock returns ZoneIsNotVisible at once,
		/// while other missing unlocks give ZoneIsLocked and the loop goes on, so [locked normal,
		/// locked not-visible] yields ZoneIsNotVisible.
		/// </summary>
		private RaceLocationUnlockErrorType CheckZoneUnlocks(List<RaceLocationUnlock> unlocks)
		{
			RaceLocationUnlockErrorType errorType = RaceLocationUnlockErrorType.None;
			
			foreach(var entry in unlocks)
			{
				if(UnlockSystem.IsUnlocked(entry.UnlockId) == false)
				{
					if(entry.Type == RaceLocationUnlockType.LocationNotVisible)
					{
						errorType = RaceLocationUnlockErrorType.ZoneIsNotVisible;
						break;
					}
					else
					{
						errorType = RaceLocationUnlockErrorType.ZoneIsLocked;
					}
				}
			}
			
			return errorType;
		}
#endregion
		
		/// <summary>
		/// Only None counts as success; every error value, including AlreadyChallenged, counts as
		/// failure.
		/// </summary>
		private bool UnlockErrorTypeIsSuccessful(RaceLocationUnlockErrorType unlockErrorType)
		{
			switch(unlockErrorType)
			{
				case RaceLocationUnlockErrorType.None:
					return true;
				default:
					return false;
			}
		}

		public void Destroy()
		{}
		
		/// <summary>
		/// Called from UpdateCooldown only once the lock has run out; the listener runs before the
		/// reload sound plays.
		/// </summary>
		private void HandleCountdownFinished()
		{
			OmCountdownFinished();
			AudioController.Play(AudioItems.UI_Time_Reload);
		}
	}
}
