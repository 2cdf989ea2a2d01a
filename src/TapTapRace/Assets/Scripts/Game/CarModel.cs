/*
 * Holds one car's live race state around a CarConfig. Every stat property reads or writes
 * Config.Stats, so values reflect upgrades, power-ups and effects on that object. Assigning a
 * different Config, including in the constructor, reruns setup: bases are zeroed, an
 * ImpactForceCalculator is built on the same stats, the active power-up list is replaced, and for
 * a player car with an account, views are created for equipped power-ups. Power-ups are activated
 * by id and removed on expiry, and Reset drops effects and impact-force mods between races.
 * Position helpers need BodyPivot assigned.
 */
using System;
using System.Collections.Generic;
using Crashers.PowerUps;
using UnityEngine;

namespace Crashers
{
    public class CarModel : ICarModel , ICarModel_Writeable
    {
        #region Events

        /// <summary>
        /// Initialised with empty handlers so they can be raised without a null check when nothing
        /// has subscribed.
        /// </summary>
        public event Action OnStrategyIdChanged = () => { };
        public event Action OnCrashStateIdChanged = () => { };


        public event Action<IPowerUp> OnPowerupActivated = (activatedPowerup) => {};
        public event Action<IPowerUp> OnPowerupDeActivated = (deactivatedPowerup) => {};
        #endregion

        #region  Private Members

        /// <summary>
        /// Backing field for Config, replaced through the setter so that ApplyNewConfig runs.
        /// </summary>
        private CarConfig _config;

        /// <summary>
        /// -1 means not set; CurrentGearShiftPosition then falls back to BoundsCenter.z, and Reset
        /// restores -1.
        /// </summary>
        private float m_currentGearShiftPosition = -1f;

        /// <summary>
        /// Built on the config's own Stats object, not a copy, each time the config changes, so its
        /// results follow later stat mods.
        /// </summary>
        private ImpactForceCalculator ImpactForceCalculator;

        private Vector3 _position;

        private CarCrashStateId _crashStateId;
        private CarStrategyId _activeCarStartegyId;
        private UserAccount UserAccount;
        private PowerUpFactory PowerUpFactory;
        /// <summary>
        /// Impact-force mods added by IncreaseImpactForce, kept so Reset can remove exactly those.
        /// </summary>
        private List<StatMod> ActiveImpactForceStatMods;
        #endregion

        #region  Constructors

        /// <summary>
        /// The factory, account, Role and mod list are set before Config because assigning Config
        /// triggers setup that uses them. PlayerCarModel starts as this car itself.
        /// </summary>
        public CarModel(PowerUpFactory powerUpFactory, CarConfig carConfig, CarProvider.CarRole role, UserAccount userAccount)
        {
            this.PowerUpFactory = powerUpFactory;
            this.UserAccount = userAccount;

            ActiveImpactForceStatMods = new List<StatMod>();
            PlayerCarModel = this;
            Role = role;
            WeightClass = carConfig.WeightClass;
            Config = carConfig;
        }
        #endregion

        #region Public Properties

        public CarConfig Config
        {
            get { return _config; }
            set
            {
                // Reference comparison: CarConfig overrides Equals but not ==, so a different
                // instance with equal values still triggers ApplyNewConfig.
                if (_config == value) return;
                _config = value;
                ApplyNewConfig();
            }
        }

        public float CurrentGearShiftPosition {
            get {
                // Only the exact value -1 selects the fallback; any other assigned value,
                // including 0, is returned as is.
                if (m_currentGearShiftPosition == -1) {
                    return BoundsCenter.z;
                } else {
                    return m_currentGearShiftPosition;
                }
            }
            set {
                m_currentGearShiftPosition = value;
            }
        }
        public WeightClass WeightClass { get; set; }
        public CarProvider.CarRole Role { get; set; }

        /// <summary>
        /// Set to the same instance as Config on each config change; it can be reassigned
        /// independently afterwards.
        /// </summary>
        public CarConfig PreviewConfig { get; set; }

        /// <summary>
        /// Every stat accessor below goes through this, so Config must be non-null before any of
        /// them is used.
        /// </summary>
        private CarStats CarStats
        {
            get
            {
                return Config.Stats;
            }
        }

        /// <summary>
        /// Total properties read Value, which includes mods; Base properties read BaseValue and
        /// write it through SetBaseValue.
        /// </summary>
        public float SpeedTotal
        {
            get { return CarStats.Stats[StatId.Speed].Value; }
        }

        public float SpeedBase
        {
            get { return CarStats.Stats[StatId.Speed].BaseValue; }
            set { CarStats.SetBaseValue(StatId.Speed, value); }
        }

        public float SpeedDelta { get; set; }

        public float AccelerationTotal
        {
            get { return CarStats.Stats[StatId.Acceleration].Value; }
        }

        public float AccelerationBase
        {
            get { return CarStats.Stats[StatId.Acceleration].BaseValue; }
            set { CarStats.SetBaseValue(StatId.Acceleration, value); }
        }

        public Vector3 TrackCrashPoint { get; set; }
        public Vector3 StartPosition { get; set; }

        public float WeightDividend
        {
            get { return CarStats.Stats[StatId.WeightDividend].Value; }
        }

        public AnimationCurve GearShiftCurve { get; set; }

        public float ImpactForceMaxStatic
        {
            get { return ImpactForceCalculator.CalculateStaticImpactForceMax(); }
        }

        public float ImpactForceMaxRace
        {
            get { return 0; }
        }

        public float AdditionalImpactForcePerSecond
        {
            get { return CarStats.Stats[StatId.AdditionalImpactForcePerSecond].Value; }
            set { CarStats.Stats[StatId.AdditionalImpactForcePerSecond].Value = value; }
        }

        public float ImpactForceSpeed
        {
            get { return CarStats.ImpactForceSpeed; }
            set { CarStats.ImpactForceSpeed = value; }
        }

        public float ImpactForce
        {
            get { return CarStats.ImpactForce; }
            set { CarStats.ImpactForce = value; }
        }

        public float ImpactForceTotal
        {
            get { return CarStats.CurrentImpactForce; }
        }

        public float ImpactForceBaseTotal
        {
            get { return CarStats.Stats[StatId.BaseIF].Value; }
        }

        public float ImpactForceBase
        {
            get { return CarStats.Stats[StatId.BaseIF].BaseValue; }
            set { CarStats.SetBaseValue(StatId.BaseIF, value); }
        }

        public float HandlingTotal
        {
            get { return CarStats.Stats[StatId.Handling].Value; }
        }

        public float HandlingBase
        {
            get { return CarStats.Stats[StatId.Handling].BaseValue; }
            set { CarStats.SetBaseValue(StatId.Handling, value); }
        }

        public float ArmorTotal
        {
            get { return CarStats.Stats[StatId.Armor].Value; }
        }

        public float ArmorBase
        {
            get { return CarStats.Stats[StatId.Armor].BaseValue; }
            set { CarStats.SetBaseValue(StatId.Armor, value); }
        }

        public float PowerTotal
        {
            get { return CarStats.Stats[StatId.Power].Value; }
        }

        public float PowerBase
        {
            get { return CarStats.Stats[StatId.Power].BaseValue; }
            set { CarStats.SetBaseValue(StatId.Power, value); }
        }

        public float CarMass { get; set; }

        public Vector3 Position
        {
            get { return _position; }
            set
            {
                _position = value;
            }
        }

        public float TargetX { get; set; }

        public Vector3 Direction { get; set; }

        public Vector3 BoundsCenterDirection { get; set; }

        public Vector3 Size { get; set; }

        public Vector3 BoundsCenter
        {
            // The local offset BoundsCenterDirection is rotated by BodyPivot's rotation and added
            // to Position.
            get { return Position + Rotation * BoundsCenterDirection; }
        }

        public Transform CarTransform { get; set; }

        public Transform CarPivot { get; set; }

        public Transform FrontPivot { get; set; }

        public Transform BackPivot { get; set; }

        public Transform BodyPivot { get; set; }

        public Quaternion Rotation
        {
            get { return BodyPivot.rotation; }
        }

        public Vector3 FrontCenterGlobalPosition
        {
            get
            {
                Vector3 boundsCenter = BoundsCenter;
                Vector3 direction = Direction;
                float magnitude = Size.z;

                // Example: bounds center (0,0,10), Direction (0,0,1) and Size.z 4 give (0,0,12).
                // Direction is not normalised, so its length scales the offset.
                return boundsCenter + direction * magnitude / 2;
            }
        }

        public Vector3 CrashPointLocalPosition { get; set; }

        public Vector3 CrashPointGlobalPosition
        {
            // Same local-to-world scheme as BoundsCenter, with CrashPointLocalPosition as the
            // offset.
            get { return Position + Rotation * CrashPointLocalPosition; }
        }

        public bool IsWinner { get; set; }

        public float EngineRPM { get; set; }

        public int EngineGear { get; set; }

        public CarCrashStateId CurrentCrashStateId
        {
            get { return _crashStateId; }
            set
            {
                // The event fires only on an actual change; assigning the current value raises
                // nothing.
                if (value != _crashStateId)
                {
                    _crashStateId = value;
                    OnCrashStateIdChanged();
                }
            }
        }

        public CarStrategyId ActiveStrategyId
        {
            get { return _activeCarStartegyId; }
            set
            {
                if (value != _activeCarStartegyId)
                {
                    _activeCarStartegyId = value;
                    OnStrategyIdChanged();
                }
            }
        }

        public float MaxAccelerationSpeedMultiplier
        {
            get{ return CarStats.Stats[StatId.MaxAccelerationSpeedMultiplier].Value; }
        }

        public float MaxAccelerationSpeed{
            // Example: PowerTotal 50 and a multiplier of 0.2 give 10; both factors include active
            // mods.
            get{ return PowerTotal * MaxAccelerationSpeedMultiplier;}
        }
       
        public float MaxAccelerationMultiplier
        {
            get{return CarStats.Stats[StatId.MaxAccelerationMultiplier].Value;}
        }

        public float MaxAcceleration{
            get{ return PowerTotal * MaxAccelerationMultiplier;}
        }

        public bool AIEnabled { get; set; }

        public ICarModel PlayerCarModel { get; set; }

        public ICarModel OppositeCarModel { get; set; }

        public bool WheelsEnabled { get; set; }
        #endregion

        #region Public Methods

        public void RemoveAllEffects()
        {
            // The predicate accepts every effect, so all of them are removed.
            CarStats.RemoveAllEffects((e) =>
            {
                return true;
            });
        }

        /// <summary>
        /// Effects and the tracked impact-force mods come off first, then Config.Reset and
        /// CarStats.Reset, which both act on the same Stats object. BodyPivot must be assigned,
        /// since its rotation is reset here.
        /// </summary>
        public void Reset()
        {
            m_currentGearShiftPosition = -1f;
            RemoveAllEffects();
            SpeedBase = 0;

            for (int i = 0; i < ActiveImpactForceStatMods.Count; i++)
            {
                StatMod statMod = ActiveImpactForceStatMods[i];
                CarStats.RemoveStatMod(statMod);
            }
            // Cleared after removal so a later Reset doesn't remove the same mods again.
            ActiveImpactForceStatMods.Clear();

            Config.Reset();
            CarStats.Reset();
            BodyPivot.localRotation = Quaternion.identity;
            CrashPointReachedNextFrame = false;
            IsWinner = false;
        }
        #endregion

        #region private Methods

        /// <summary>
        /// Order: preview config first, then base stats, which also create the calculator and
        /// ActivePowerUps, then power-up views.
        /// </summary>
        private void ApplyNewConfig()
        {
            UpdatePreviewConfig();
            SetBaseStatValues();

            CreatePowerUpObjects();
        }

        private void UpdatePreviewConfig()
        {
            PreviewConfig = Config;
        }


        private void SetBaseStatValues()
        {
            //set base stat  values
            CarStats.SetBaseValue(StatId.ImpactForce, 0);
            CarStats.SetBaseValue(StatId.Speed, 0);
            CarStats.SetBaseValue(StatId.AdditionalImpactForcePerSecond, 0);
            ImpactForceCalculator = new ImpactForceCalculator(Config.Stats);
            // A new list on each config change; power-ups active before it are dropped without
            // OnPowerupDeActivated being raised.
            ActivePowerUps = new List<IPowerUp>(5);
        }

        public List<IPowerUp> ActivePowerUps { get; private set; }

        public Dictionary<string, IPowerupView> UnlockedPowerUpPerId { get; private set; }

        private void CreatePowerUpObjects()
        {
            ClearUnlockedPowerups();
            // Only a player-role car with a user account gets views; other cars keep an empty map.
            if (UserAccount != null && Role == CarProvider.CarRole.Player)
            {
                //EquippedPowerups are the current Dictionary of Slots and Power-Ups this player has equipped
                foreach (string powerupId in UserAccount.EquippedPowerups.Values)
                {
                    PowerUpInfo powerupInfo = UserAccount.GetPowerupInfoById(powerupId);

                    // Equipped ids the account has no info for are skipped.
                    if (powerupInfo == null)
                        continue;

                    IPowerUp powerup = PowerUpFactory.Create(powerupInfo);
                    if (powerup != null)
                    {
                        IPowerupView powerupView = powerup.CreateView();
                        // Add throws if the same id is equipped in two slots, since the map is
                        // keyed by power-up id.
                        UnlockedPowerUpPerId.Add(powerupId, powerupView);
                    }
                }
            }
        }

        private void ClearUnlockedPowerups()
        {
            UnlockedPowerUpPerId = new Dictionary<string, IPowerupView>();
        }

        /// <summary>
        /// The power-up is built from its id alone; if the factory returns null, the model is
        /// unchanged and no event is raised.
        /// </summary>
        public void AddActivePowerUp(string powerUpId)
        {
            IPowerUp powerUp = PowerUpFactory.Create(new PowerUpInfo { Id = powerUpId });
            if (powerUp == null)
            {
                return;
            }

            PowerUpBase powerUpBase = powerUp as PowerUpBase;
            if (powerUpBase != null)
            {
                // Declared before it is assigned so the lambda can refer to itself and unsubscribe
                // on the first expiry.
                Action<IPowerUp> expired = null;
                expired = expiredPowerUp =>
                {
                    powerUpBase.OnPowerupExpired -= expired;
                    // This guard avoids the exception RemoveActivePowerUp throws when the power-up
                    // was already removed.
                    if (HasActivePowerUp(expiredPowerUp))
                    {
                        RemoveActivePowerUp(expiredPowerUp);
                    }
                };
                powerUpBase.OnPowerupExpired += expired;
                powerUpBase.ActivatePowerUp(CarStats);
            }

            // Power-ups that aren't PowerUpBase are still listed and announced, but nothing here
            // removes them on expiry.
            ActivePowerUps.Add(powerUp);
            OnPowerupActivated(powerUp);
        }

        public void RemoveActivePowerUp(IPowerUp powerUp)
        {
            if (HasActivePowerUp(powerUp))
            {
                ActivePowerUps.Remove(powerUp);
                OnPowerupDeActivated(powerUp);
            }
            else
            {
                // Removing a power-up that isn't in ActivePowerUps throws; HasActivePowerUp can be
                // checked first.
                throw new Exception("PowerUp with type of " + powerUp.Id + " is not active!");
            }
        }

        public bool HasUnlockedPowerUp(string powerUpId)
        {
            return UnlockedPowerUpPerId.ContainsKey(powerUpId);
        }

        public bool HasActivePowerUp(IPowerUp powerUp)
        {
            // List.Contains uses the power-up's Equals, which is reference identity unless the
            // type overrides it.
            return ActivePowerUps.Contains(powerUp);
        }


        public float CurrentWheelOverdriveMultiplicator { get; set; }
        public SteamLauncherTiming OverdriveEfficiency { get; set; }
        #region Original

        public bool CrashPointReachedNextFrame { get; set; }

        public override string ToString()
        {
            return "CarModel: " + Role.ToString();
        }


        public List<IStatusEffect> GetActiveEffects()
        {
            return CarStats.GetActiveEffects();
        }

        public void IncreaseImpactForce(float impactForce)
        {
            // Zero adds no mod. Each nonzero call adds its own BaseFlat mod, so calls with 5 and 3
            // leave two tracked mods until Reset.
            if (impactForce == 0) return;
            StatMod statMod = new StatMod(StatId.ImpactForce, StatModType.BaseFlat, impactForce);
            CarStats.AddStatMod(statMod);
            ActiveImpactForceStatMods.Add(statMod);
        }

        public void Update()
        {
            // Hands removal of expired status effects to CarStats.
            CarStats.RemoveExpiredEffects();
        }

        public void RemoveEffect(IStatusEffect statusEffect)
        {
            CarStats.RemoveEffect(statusEffect);
        }

        public void AddEffect(IStatusEffect effect)
        {
            CarStats.AddEffect(effect);
        }
        #endregion

        #endregion

    }
}
