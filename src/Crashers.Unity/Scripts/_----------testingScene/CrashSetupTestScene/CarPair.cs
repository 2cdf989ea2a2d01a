using UnityEngine;

namespace Crashers
{
    /// <summary>
    /// Contains each match up consisting of two
    /// Configs contained in `AvailableCars` in order
    /// to test a single crash result.
    /// </summary>
    [System.Serializable]
    public class CarPair
    {
        /// <summary>
        /// Car1 is loaded as Player at StartPositionCar1. Car2 is loaded as Enemy at
        /// StartPositionCar2.
        /// </summary>
        public AvailableCars Car1;
        public AvailableCars Car2;
    }
}
