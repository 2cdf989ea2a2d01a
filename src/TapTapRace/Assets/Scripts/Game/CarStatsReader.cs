/*
 * Per-car base data that CarConfig reads by car id: stats, assets, dealer settings, weight class,
 * curves, price, unlock requirement and health entries.
 */
using System.Collections.Generic;
using Happy.Extensions;

namespace Crashers
{
	public class CarBaseValues
	{
		public CarStats Stats;
		public string AssetId;

		public string ManufacturerId;

		public float CarDealerPriority;
		public bool CarDealerVisibility;

		public WeightClass WeightClass;

		public AccelerationCurve AccelerationCurve;

		public List<PowerUpInfo> PowerUps;

		public List<SponsorInfo> AvailableSponsors;

		public Price Cost;

        public CarUnlockData UnlockData;
        public string RequiredUnlock;
		public string FollowCameraAssetId;
		public string CarAnimationSettings;

		public List<GearShiftCurvePoint> GearShiftCurve;

		public List<CarHealth> CarHealth;
        /// <summary>
        /// Returns the first CarHealth entry and is skipped by Json.NET; it throws if the list is
        /// empty.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public CarHealth Health => CarHealth[0];
	}
}
