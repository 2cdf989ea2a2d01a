/*
 * Holds a car's stat values on top of EntityWithStats. The named stat properties read and write
 * the base class's stat storage by StatId. The influence, launch and gear shift properties are
 * plain values kept out of JSON. Each instance owns an ImpactForceCalculator bound to itself,
 * which ImpactForceMaxStatic and Reset go through and which OverrideImpactForceCalculator can
 * replace. Clone and the copy constructor give a separate object with a freshly built calculator,
 * so a replaced calculator is not carried into copies. The minus operator builds a new instance
 * holding the differences of a few core stats.
 */
using Happy.Utils;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenject;

namespace Crashers
{
    /// <summary>
    /// Newtonsoft deserializes this type through ZenjectCreationConverter. The injected constructor
    /// hands the time provider to the base class and binds a new calculator to this instance.
    /// </summary>
    [JsonConverter(typeof(ZenjectCreationConverter<CarStats>))]
    public class CarStats : EntityWithStats
    {
        [Inject]
        public CarStats(ITimeProvider timeProvider) : base(timeProvider)
        {
            ImpactForceCalculator = new ImpactForceCalculator(this);
        }

        /// <summary>
        /// Copies the base stats through the base constructor, then the plain properties. The gear
        /// shift curve becomes a new list holding the same point objects, and it stays null when
        /// the source's is null. The calculator is created anew for this copy instead of being
        /// shared with other.
        /// </summary>
        public CarStats(CarStats other) : base(other)
        {
            ImpactForceCalculator = new ImpactForceCalculator(this);

            ArmorInfluence = other.ArmorInfluence;
            HandlingInfluence = other.HandlingInfluence;
            PowerInfluence = other.PowerInfluence;
            if (other.GearShiftCurve != null)
            {
                GearShiftCurve = new List<GearShiftCurvePoint>(other.GearShiftCurve);
            }
            LaunchBonus = other.LaunchBonus;
            StartingIF = other.StartingIF;
            SpeedInfluence = other.SpeedInfluence;
            if (other.GearShiftCurve != null)
            {
                GearShiftCurve = new List<GearShiftCurvePoint>(other.GearShiftCurve);
            }
        }

        [JsonIgnore]
        public ImpactForceCalculator ImpactForceCalculator { get; private set; }
        [JsonIgnore]
        public float ArmorInfluence { get; set; }
        [JsonIgnore]
        public float PowerInfluence { get; set; }
        [JsonIgnore]
        public float HandlingInfluence { get; set; }
        [JsonIgnore]
        public List<GearShiftCurvePoint> GearShiftCurve { get; set; }
        [JsonIgnore]
        public float LaunchBonus { get; set; }
        [JsonIgnore]
        public float StartingIF { get; set; }
        [JsonIgnore]
        public float SpeedInfluence { get; set; }

        /// <summary>
        /// Reads from whichever calculator is current, so after an override it reports that
        /// calculator's static maximum.
        /// </summary>
        [JsonIgnore]
        public float ImpactForceMaxStatic
        {
            get
            {
                return ImpactForceCalculator.CalculateStaticImpactForceMax();
            }
        }

        /// <summary>
        /// Adds up Value over every gear shift point. An empty curve gives 0, and GearShiftCurve
        /// must be set or the foreach throws.
        /// </summary>
        public float GetGearShiftPointSum()
        {
            float num = 0;

            foreach (var point in GearShiftCurve)
            {
                num += point.Value;
            }

            return num;
        }

        /// <summary>
        /// The sum of the two stat values; for example, ImpactForce 1000 plus ImpactForceSpeed 50
        /// gives 1050.
        /// </summary>
        public float CurrentImpactForce
        {
            get { return ImpactForce + ImpactForceSpeed; }
        }

        #region Stats accesors

        /// <summary>
        /// No accessor in this region keeps a field. Getters go through GetStatValue and setters
        /// through SetBaseValue, keyed by the StatId the property names, so each value lives in the
        /// base class's stat storage.
        /// </summary>
        public float ImpactForce
        {
            get { return GetStatValue(StatId.ImpactForce); }
            set { SetBaseValue(StatId.ImpactForce, value); }
        }

        public float AdditionalCrashDamageMultiplier
        {
            get { return GetStatValue(StatId.AdditionalCrashDamageMultiplier); }
            set { SetBaseValue(StatId.AdditionalCrashDamageMultiplier, value); }
        }

        public float AdditionalImpactForcePerSecond
        {
            get { return GetStatValue(StatId.AdditionalImpactForcePerSecond); }
            set { SetBaseValue(StatId.AdditionalImpactForcePerSecond, value); }
        }

        public float ImpactForceSpeed
        {
            get { return GetStatValue(StatId.ImpactForceSpeed); }
            set { SetBaseValue(StatId.ImpactForceSpeed, value); }
        }

        public float BaseIF
        {
            get { return GetStatValue(StatId.BaseIF); }
            set { SetBaseValue(StatId.BaseIF, value); }
        }

        public float Armor
        {
            get { return GetStatValue(StatId.Armor); }
            set { SetBaseValue(StatId.Armor, value); }
        }

        public float Power
        {
            get { return GetStatValue(StatId.Power); }
            set { SetBaseValue(StatId.Power, value); }
        }

        public float Handling
        {
            get { return GetStatValue(StatId.Handling); }
            set { SetBaseValue(StatId.Handling, value); }
        }

        public float TachoSinkSpeed
        {
            get { return GetStatValue(StatId.TachoSinkSpeed); }
            set { SetBaseValue(StatId.TachoSinkSpeed, value); }
        }

        public float TachoRiseSpeed
        {
            get { return GetStatValue(StatId.TachoRiseSpeed); }
            set { SetBaseValue(StatId.TachoRiseSpeed, value); }
        }

        public float LaneShiftDurationMultiplier
        {
            get { return GetStatValue(StatId.LaneshiftDurationMultiplier); }
            set { SetBaseValue(StatId.LaneshiftDurationMultiplier, value); }
        }

        public float MaxAccelerationMultiplier
        {
            get { return GetStatValue(StatId.MaxAccelerationMultiplier); }
            set { SetBaseValue(StatId.MaxAccelerationMultiplier, value); }
        }

        public float MaxAccelerationSpeedMultiplier
        {
            get { return GetStatValue(StatId.MaxAccelerationSpeedMultiplier); }
            set { SetBaseValue(StatId.MaxAccelerationSpeedMultiplier, value); }
        }

        public float Acceleration
        {
            get { return GetStatValue(StatId.Acceleration); }
            set { SetBaseValue(StatId.Acceleration, value); }
        }

        public float Speed
        {
            get { return GetStatValue(StatId.Speed); }
            set { SetBaseValue(StatId.Speed, value); }
        }

        public float WeightDividend
        {
            get { return GetStatValue(StatId.WeightDividend); }
            set { SetBaseValue(StatId.WeightDividend, value); }
        }

        #endregion Stats accesors

        /// <summary>
        /// Replaces the calculator used by ImpactForceMaxStatic and Reset. Clone and the copy
        /// constructor do not keep the replacement.
        /// </summary>
        public void OverrideImpactForceCalculator(ImpactForceCalculator impactForceCalculator)
        {
            ImpactForceCalculator = impactForceCalculator;
        }

        public CarStats Clone()
        {
            return new CarStats(this);
        }

        /// <summary>
        /// Resets the current calculator first, then removes every effect by passing a predicate
        /// that accepts all of them.
        /// </summary>
        public void Reset()
        {
            ImpactForceCalculator.Reset();
            RemoveAllEffects(effect => true);
        }

        /// <summary>
        /// The result uses x's time provider and gets six stats set as base values, each x minus y;
        /// for example, Armor 120 minus 110 gives 10. Every other stat and property stays as a new
        /// instance leaves it.
        /// </summary>
        public static CarStats operator -(CarStats x, CarStats y)
        {
            var result = new CarStats(x.TimeProvider);

            result.Acceleration = x.Acceleration - y.Acceleration;
            result.BaseIF = x.BaseIF - y.BaseIF;
            result.Armor = x.Armor - y.Armor;
            result.Power = x.Power - y.Power;
            result.Handling = x.Handling - y.Handling;
            result.ImpactForce = x.ImpactForce - y.ImpactForce;

            return result;
        }
    }
}
