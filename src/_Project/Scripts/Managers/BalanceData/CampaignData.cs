/*
 * Holds one list of race ids per weight class. It picks the list for a weight class given as an
 * enum or as a name, and finds a race's position in that list.
 */
using System.Collections.Generic;
using Foundation;

namespace Crashers
{
	public class CampaignData
	{
		public List<string> LightCampaign;
		public List<string> MiddleCampaign;
		public List<string> CruiserCampaign;
		public List<string> HeavyCampaign;
		public List<string> SuperheavyCampaign;
		
		/// <summary>
		/// A known weight class returns the field itself, which may be null if it was never set,
		/// and changes to it alter the campaign. An unknown value returns a new empty list.
		/// </summary>
		public List<string> GetCampaignFromWeightClass(WeightClass weightClass)
		{
			switch (weightClass)
			{
				case WeightClass.Light:
					return LightCampaign;
				case WeightClass.Middle:
					return MiddleCampaign;
				case WeightClass.Cruiser:
					return CruiserCampaign;
				case WeightClass.Heavy:
					return HeavyCampaign;
				case WeightClass.Superheavy:
					return SuperheavyCampaign;
				default:
					return new List<string>();
			}
		}

		/// <summary>
		/// Gets the campaign by weight class name
		/// </summary>
		/// <returns>The campaign by weight class.</returns>
		/// <param name="weightClass">Weight class.</param>
		public List<string> GetCampaignFromWeightClass(string weightClass)
		{
			// The string switch is case-sensitive, so "light" matches no case and returns an empty
			// list.
			switch (weightClass)
			{
				case "Light":
					return LightCampaign;
				case "Middle":
					return MiddleCampaign;
				case "Cruiser":
					return CruiserCampaign;
				case "Heavy":
					return HeavyCampaign;
				case "Superheavy":
					return SuperheavyCampaign;
				default:
					return new List<string>();
			}
		}

		public int GetRaceIndexInCampaign(WeightClass weightClass, RaceData race)
		{
			List<string> campaign = null;

			switch (weightClass)
			{
				case WeightClass.Light:
					campaign = LightCampaign;
					break;
				case WeightClass.Middle:
					campaign = MiddleCampaign;
					break;
				case WeightClass.Cruiser:
					campaign = CruiserCampaign;
					break;
				case WeightClass.Heavy:
					campaign = HeavyCampaign;
					break;
				case WeightClass.Superheavy:
					campaign = SuperheavyCampaign;
					break;
				default:
					campaign = null;
					break;
			}

			// A null result covers both an unknown weight class and a campaign list that was never
			// set; either way the method returns -1.
			if (campaign == null)
			{
				return -1;
			}

			// List.IndexOf also returns -1 when the race id is not in the campaign, so -1 cannot
			// tell the two cases apart.
			return campaign.IndexOf(race.RaceId);
		}
	}
}
