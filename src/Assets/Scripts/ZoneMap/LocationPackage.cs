/*
 * Flat record holding the fields of every location kind. Each LocationData subclass constructor
 * copies the shared fields and then the group for its own type. Type is a string here and is never
 * read by those constructors, which set their enum Type themselves.
 */
using System.Collections.Generic;

namespace Crashers
{
    public class LocationPackage
    {
        public string Type;
        public List<RaceLocationUnlock> Unlocks;
        public int Slot;
        public string ImgId;
        public string BgImgId;
        public long LockedUntil;
        public string LocationId;
        public string RaceTitleId;
        public string LockedLocalizationId;
        public string UnlockedLocalizationId;

        /// <summary>
        /// Read only by CampaignLocationData.
        /// </summary>
        public CampaignLocationData.CampaignRace[] Campaign;
        public int Progression;
        public bool Completed;

        /// <summary>
        /// Read only by DifficultyLocationData.
        /// </summary>
        public List<LocationData.RaceDefinition> Difficulties;
        public int DefaultDifficulty;

        /// <summary>
        /// Read only by SpecialLocationData.
        /// </summary>
        public List<LocationData.RaceDefinition> Specials;
        public int UnlockLowerThreshold;
        public float UpperThresholdReached;
        public bool Challenged;
    }
}
