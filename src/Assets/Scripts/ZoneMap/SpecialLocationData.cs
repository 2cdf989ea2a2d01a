/*
 * Location data for special locations. After the base constructor copies the shared fields, it
 * takes the Specials list and the threshold and Challenged values from the package. The list is
 * the package's own instance, not a copy.
 */
using System;
using System.Collections.Generic;

namespace Crashers
{
    public class SpecialLocationData : LocationData
    {
        public List<RaceDefinition> Specials;
        public int UnlockLowerThreshold;
        public float UpperThresholdReached;
        public bool Challenged;

        public SpecialLocationData(LocationPackage locationPackage) : base(locationPackage)
        {
            Type = LocationType.Special;
            Specials = locationPackage.Specials;
            UnlockLowerThreshold = locationPackage.UnlockLowerThreshold;
            UpperThresholdReached = locationPackage.UpperThresholdReached;
            Challenged = locationPackage.Challenged;
        }
    }
}
