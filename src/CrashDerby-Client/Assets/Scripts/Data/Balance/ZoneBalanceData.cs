using System;

namespace Crashers
{
    /// <summary>
    /// Per-zone settings: weight class, ownership bonus, unlock price and default unlock state.
    /// </summary>
    [Serializable]
    public class ZoneBalanceData
    {
        public string ZoneId;

        public string LocaId;

        public WeightClass WeightClass;

        public float OwnershipBonusValue;
        public float OwnershipBonusThreshold;
        public float UnlockPrice;

        public bool IsUnlockedByDefault;
    }
}
