/*
 * Location data for campaign locations. After the shared fields, it takes the campaign race array,
 * Progression and Completed from the package.
 */
using System;

namespace Crashers
{
    public class CampaignLocationData : LocationData
    {
        public CampaignRace[] Campaign;
        public int Progression;
        public bool Completed;

        public CampaignLocationData(LocationPackage locationPackage) : base(locationPackage)
        {
            Type = LocationType.Campaign;
            Campaign = locationPackage.Campaign;
            Progression = locationPackage.Progression;
            Completed = locationPackage.Completed;    
        }

        /// <summary>
        /// One campaign entry, pairing a RaceId with an ImgId.
        /// </summary>
        public class CampaignRace
        {
            public string RaceId;
            public string ImgId;
        }
    }
}
