/*
 * Plain fields for a car's unlock: zone, domination flag, race numbers and cost.
 */
namespace Crashers
{
    public class CarUnlockData
    {
        public string ZoneId;
        public bool DominationRequired;
        public int HardCurrencyUnlockRaceNumber;
        public int SoftCurrencyUnlockRaceNumber;
        public Currency Cost;
    }
}
