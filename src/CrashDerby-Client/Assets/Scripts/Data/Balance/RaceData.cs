/*
 * Serializable race definition that can be copied from another race and can read a zone id and a
 * grind difficulty out of its RaceId. Both readers remove any "Grind" text, split on underscores,
 * and expect the zone in the first part and the difficulty in the second.
 */
using System;
using System.Collections.Generic;

namespace Crashers
{
	[Serializable]
	public class RaceData
	{
		public string RaceId;
		public string SpawnerSettingsId;
		public string GearShiftBalanceData;
		public bool ShareWorthy;

		public OpponentData Opponent;
		public List<DropTableData> Rewards;
		public string DescriptionId;
		public string SequenceId;
		public int RaceCost;
		public List<string> MaterialImgIds;

		public RaceData ()
		{

		}

		/// <summary>
		/// Copies the race and builds a new OpponentData from the source race's opponent.
		/// </summary>
		public RaceData (RaceData other, IBalanceDataProvider balanceDataProvider)
		{
			CopyRaceData (other);
			Opponent = new OpponentData(other.Opponent);
		}

		/// <summary>
		/// Copies the race but takes the given opponent as is, so both races may refer to the same
		/// OpponentData.
		/// </summary>
		public RaceData (RaceData other, OpponentData opponent, IBalanceDataProvider balanceDataProvider)
		{
			CopyRaceData (other);
			Opponent = opponent;
		}

		/// <summary>
		/// Copies the shared fields; Opponent is left to the calling constructor.
		/// </summary>
		void CopyRaceData (RaceData other)
		{
			RaceId = other.RaceId;
			SequenceId = other.SequenceId;
			DescriptionId = other.DescriptionId;
			SpawnerSettingsId = other.SpawnerSettingsId;
			GearShiftBalanceData = other.GearShiftBalanceData;
			RaceCost = other.RaceCost;
			// MaterialImgIds is assigned by reference, so both races share that list. Rewards gets
			// its own list holding the same items, and a null Rewards stays null.
			MaterialImgIds = other.MaterialImgIds;
			ShareWorthy = other.ShareWorthy;
			if (other.Rewards != null) {
				Rewards = new List<DropTableData> (other.Rewards);
			}
		}
        
		public ZoneMap.GrindLocationDifficulty GetGrinderDifficultyFromId(ref bool rError_detected)
		{
			// For "GrindZoneA_Hard" the split gives "ZoneA" and "Hard", and the second part is
			// matched case-insensitively, so this returns Hard. Any parts after the second are
			// ignored. On failure the flag is set to true, an error is logged and Easy is
			// returned; a success never clears the flag.
			var splittedRaceId = RaceId.Replace ("Grind", string.Empty).Split ('_');

			if (splittedRaceId.Length < 2) {
				rError_detected = true;
				UnityEngine.Debug.LogError ("Race Id not in the expected format");
				return ZoneMap.GrindLocationDifficulty.Easy;
			}

			switch (splittedRaceId [1].ToLower ()) {
			case "easy":
				return ZoneMap.GrindLocationDifficulty.Easy;
			case "medium":
				// The text "medium" maps to Middle.
				return ZoneMap.GrindLocationDifficulty.Middle;
			case "hard":
				return ZoneMap.GrindLocationDifficulty.Hard;
			default:
				rError_detected = true;
				UnityEngine.Debug.LogError ("Undefined GrindLocationDifficulty " + splittedRaceId [1] + " RaceID: " + RaceId);
				return ZoneMap.GrindLocationDifficulty.Easy;
			}
		}

		public string GetZoneIdFromId()
		{
			// Returns the part before the first underscore, e.g. "ZoneA" for "GrindZoneA_Easy". On
			// a bad format it logs an error and returns an empty string, with no error flag.
			var splittedRaceId = RaceId.Replace("Grind", string.Empty).Split('_');

			if (splittedRaceId.Length < 2)
			{
				UnityEngine.Debug.LogError("Race Id not in the expected format");
				return string.Empty;
			}

			return splittedRaceId[0];
		}
	}
}
