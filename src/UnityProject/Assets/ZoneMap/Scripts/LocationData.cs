/*
 * Base location record built from a LocationPackage. The constructor copies the fields every
 * location kind shares, mapping LocationId to Id. Each subclass then sets Type and copies its own
 * group.
 */
using System;
using System.Collections.Generic;

namespace Crashers
{
    public class LocationData
    {
        public LocationType Type;
        public List<RaceLocationUnlock> Unlocks;
        public long LockedUntil;
        public int Slot;
        public string ImgId;
        public string BgImgId;
        public string Id;
        /// <summary>
        /// The localization id for race type name (like 'Race', 'Sprint', etc.)
        /// </summary>
        public string RaceTitleId;
        public string LockedLocalizationId;
        public string UnlockedLocalizationId;

        /// <summary>
        /// Set only by subclass constructors. A plain LocationData keeps the default value,
        /// Default, because the base constructor never assigns Type.
        /// </summary>
        public enum LocationType
        {
            Default,
            Difficulty,
            Special,
            Campaign,
            Multiplayer,
            DailyChallenge
        }

        public LocationData(LocationPackage locationPackage)
        {
            Unlocks = locationPackage.Unlocks;
            Slot = locationPackage.Slot;
            ImgId = locationPackage.ImgId;
            LockedUntil = locationPackage.LockedUntil;
            BgImgId = locationPackage.BgImgId;
            Id = locationPackage.LocationId;
            RaceTitleId = locationPackage.RaceTitleId;
            UnlockedLocalizationId = locationPackage.UnlockedLocalizationId;
            LockedLocalizationId = locationPackage.LockedLocalizationId;
        }

        /// <summary>
        /// One entry naming a race by RaceId, used by difficulty and special lists.
        /// </summary>
        public class RaceDefinition
        {
            public string RaceId;
        }
    }
}
