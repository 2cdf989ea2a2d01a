/*
 * Keeps UI_RaceInfoPanel in step with the race and difficulty selection in UI_ZoneMap_ZoneSelect.
 * Start subscribes, restores the saved grinder difficulty into the selector and renders the
 * current race data; OnDestroy unsubscribes, so the handlers stay attached while the object is
 * disabled. A new race data value fills and shows the panel or closes it, and the difficulty is
 * reapplied to the panel afterwards. SetGrindRaceDifficulty takes the difficulty as an enum name
 * string.
 */
using System;
using System.Collections.Generic;
using Crashers;
using Happy.Audio;
using UnityEngine;
using UnityEngine.UI;
using Happy.Localization;
using Zenject;

namespace Crashers
{
	public class UIZoneMap_ZoneSelect_Fraction : MonoBehaviour
	{
		public enum LocationID
	    {
	        MainRace,
	        GrindRace,
	        MultiplayerRace,
			QuestRace,
	        SpecialRace,
			SpecificRace1,
			SpecificRace2,
			SpecificRace3
	    }

		[Inject]
		private IAudioController AudioController;
		[Inject]
		private IBalanceDataProvider BalanceDataProvider;
		[Inject]
		private UserAccount UserAccount;

	    private const string ASSET_ID_POSTFIX = "_S";		// "_Small" as in "_Small raceIcon"

		/// <summary>
		/// Holds the difficulty that is shared by Start, SetGrindRaceDifficulty and the grinder
		/// opponent setup in HandleNewRaceData.
		/// </summary>
		ZoneMap.GrindLocationDifficulty selectedDifficulty;

		public UI_RaceInfoPanel UI_RaceInfoPanel;

		public Animator MainAnimator;

		public UI_ZoneMap_ZoneSelect UI_ZoneMap_ZoneSelect;

		private bool RaceInfoVisible;

		// Methods / Functions
		void Start()
		{
			ConnectEvents();
			selectedDifficulty = UserAccount.CurrentGrinderDifficulty;
			UI_ZoneMap_ZoneSelect.SelectDifficulty(selectedDifficulty);
			HandleNewRaceData(UI_ZoneMap_ZoneSelect.CurrentRaceData);
		}

		void OnDestroy()
		{
			DisconnectEvents();
		}

		private void ConnectEvents()
		{
			UI_ZoneMap_ZoneSelect.OnSelectedRaceDataChanged += HandleNewRaceData;
			UI_ZoneMap_ZoneSelect.OnSelectedRaceDifficultyChanged += HandleNewDifficulty;
		}

		private void DisconnectEvents()
		{
			UI_ZoneMap_ZoneSelect.OnSelectedRaceDataChanged -= HandleNewRaceData;
			UI_ZoneMap_ZoneSelect.OnSelectedRaceDifficultyChanged -= HandleNewDifficulty;
		}

		private void HandleNewDifficulty(ZoneMap.GrindLocationDifficulty difficulty)
		{
			UI_RaceInfoPanel.SetDifficulty(difficulty);
		}

		/// <summary>
		/// For campaign locations the race data is only checked: if the weight class has no race
		/// list or CurrentRaceData is null, an error is logged and the method returns before the
		/// panel and the difficulty are updated.
		/// </summary>
		private void HandleNewRaceData(RaceData raceData)
	    {
	        if (raceData != null)
	        {
				if(UI_ZoneMap_ZoneSelect.SelectedLocation.Type == LocationData.LocationType.Campaign)
				{
					RaceData nextRaceData = UI_ZoneMap_ZoneSelect.CurrentRaceData;
					List<string> zoneRacesIds = null;

					switch(UserAccount.CurrentlySelectedWeightClass) {
						case WeightClass.Light:
							zoneRacesIds = BalanceDataProvider.CampaignData.LightCampaign;
							break;
						case WeightClass.Middle:
							zoneRacesIds = BalanceDataProvider.CampaignData.MiddleCampaign;
							break;
						case WeightClass.Cruiser:
							zoneRacesIds = BalanceDataProvider.CampaignData.CruiserCampaign;
							break;
						case WeightClass.Heavy:
							zoneRacesIds = BalanceDataProvider.CampaignData.HeavyCampaign;
							break;
						case WeightClass.Superheavy:
							zoneRacesIds = BalanceDataProvider.CampaignData.SuperheavyCampaign;
							break;
					}

					if(zoneRacesIds == null) {
						Debug.LogError("Couldn't find the races for weight class " +  UserAccount.CurrentlySelectedWeightClass + ".");
						return;
					}
					if(nextRaceData==null) {
						Debug.LogError("Current race data is null!");
						return;
					}
				} else if("GrindLocation".Equals(UI_ZoneMap_ZoneSelect.SelectedLocation.Id))
				{
					// The grinder opponent is set from selectedDifficulty before the panel reads
					// raceData.Opponent.
					UserAccount.SetGrinderOpponentInCurrentRaceData(raceData, selectedDifficulty);
				}
	            UpdateAndShowRaceInfo(raceData);
	        }
			else
			{
				DeactivateRaceInfo();
			}

			HandleNewDifficulty(UI_ZoneMap_ZoneSelect.CurrentDifficulty);
	    }

	    private void UpdateAndShowRaceInfo(RaceData raceData)
	    {
			// The race cost is floored to a whole number, so 12.7 is shown as 12.
			UI_RaceInfoPanel.SetRaceInfo(raceData,
				Mathf.FloorToInt(UI_ZoneMap_ZoneSelect.GetRaceCostForRaceData(raceData)),
				raceData.Opponent.GetDifficulty(UI_ZoneMap_ZoneSelect.PlayerCurrentCarConfig),
				UI_ZoneMap_ZoneSelect.SelectedLocation.Type);

	        if (UI_ZoneMap_ZoneSelect.SelectedLocation.Type == LocationData.LocationType.Campaign)
	        {
	            UI_RaceInfoPanel.OpenExpandedRaceInfo();
	        }
	        UI_RaceInfoPanel.Show();
	    }

		public void DeactivateRaceInfo()
		{
			UserAccount.StoredZoneMapStorySequence = null;
			MainAnimator.SetBool("DistrictInfo", false);
			RaceInfoVisible = false;
			UI_RaceInfoPanel.Close();
	    }

	    private void DeselectEverything()
	    {
	    }

		/// <summary>
		/// Enum.Parse is case-sensitive and throws ArgumentException for a name the enum does not
		/// define. The click sound plays only while RaceInfoVisible is set.
		/// </summary>
		public void SetGrindRaceDifficulty(string state)
		{
			selectedDifficulty = (ZoneMap.GrindLocationDifficulty)Enum.Parse(typeof(ZoneMap.GrindLocationDifficulty), state);
			UI_ZoneMap_ZoneSelect.SelectDifficulty(selectedDifficulty);
			if(RaceInfoVisible)
			{
				AudioController.Play(AudioItems.UI_Mouse_Click);
			}
		}
	}
}
