/*
 * Holds a car's health values, regen duration and nested overdrive currency cost, with no
 * behaviour.
 */
namespace Crashers{
    public class CarHealth{
        public int OverdriveHealth;
        public int FullHealth;
        public int MinHealth;
        public float HealthRegenDuration;
        public CarOverdriveCosts OverdriveCosts;
        public class CarOverdriveCosts{
            public Currency CurrencyCost;
        }
    }
}
