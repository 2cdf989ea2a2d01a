#region

using System;
using Happy.Feedback_;

#endregion

namespace Crashers
{
/// <summary>
/// Acceleration effect is a StatusEffect what is a modifier for acceleration.
/// </summary>
public class AccelerationBoostEffect : EffectBase
{
    /// <summary>
    /// Passes both arguments straight through to Zenject: boost value first, then duration.
    /// </summary>
    public class Factory : Zenject.Factory<float, float, AccelerationBoostEffect>
    {
        #region implemented abstract members of Factory

        public override AccelerationBoostEffect Create(float boostValue, float boostDuration)
        {
            return base.Create(boostValue, boostDuration);
        }

        #endregion
    }

    public AccelerationBoostEffect(float boostValue, float boostDuration)
    {
        BoostValue = boostValue;
        Duration = boostDuration;
    }

    public override StatusEffectType Type
    {
        get { return StatusEffectType.GearShiftAccelerationBoost; }
    }

    /// <summary>
    /// Gets the boost value.
    /// </summary>
    public float BoostValue { get; private set; }

    #region implemented abstract members of EffectBase

    /// <summary>
    /// Apply the specified entity.
    /// </summary>
    /// <param name="entity">Entity.</param>
    public override void Apply(IEntityWithStats entity)
    {
        // A failing AddStatMod is logged and swallowed, so applying this effect never throws.
        try
        {
            entity.AddStatMod(StatId.Acceleration, StatModType.BaseFlat, BoostValue);
        }
        catch (Exception e)
        {
            Feedback.Exception("BoostEffect", e, "Can't add StatMod!");
        }
    }

    /// <summary>
    /// Remove the specified entity.
    /// </summary>
    /// <param name="entity">Entity.</param>
    public override void Remove(IEntityWithStats entity)
    {
        // Must match Apply's stat, mod type and value. BoostValue is set only in the constructor,
        // so it cannot change in between.
        entity.RemoveStatMod(StatId.Acceleration, StatModType.BaseFlat, BoostValue);
    }

    #endregion
}
}
