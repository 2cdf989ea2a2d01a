/*
 * Location data offering several race definitions as difficulty choices. It takes the package's
 * own Difficulties list instance, not a copy, together with DefaultDifficulty.
 */
using System;
using System.Collections.Generic;

namespace Crashers
{
    public class DifficultyLocationData : LocationData
    {
        public List<RaceDefinition> Difficulties;
        public int DefaultDifficulty;

        public DifficultyLocationData(LocationPackage locationPackage) : base(locationPackage)
        {
            Type = LocationType.Difficulty;
            Difficulties = locationPackage.Difficulties;
            DefaultDifficulty = locationPackage.DefaultDifficulty;
        }
    }
}
