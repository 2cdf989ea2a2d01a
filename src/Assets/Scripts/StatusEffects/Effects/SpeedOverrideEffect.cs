/*
 * Defines a status effect that, when applied, adds an Override-type modifier on an entity's Speed
 * stat carrying TotalSpeedValue, and stores a duration; the nested Zenject factory builds it from
 * those two floats.
 */
namespace Crashers
{
/// <summary>
/// Speed override effect overrides the speed.
/// </summary>
public class SpeedOverrideEffect : EffectBase
{
    public class Factory :
        Zenject.Factory<float, float, SpeedOverrideEffect>
    {
        #region implemented abstract members of Factory

        public override SpeedOverrideEffect Create(float totalSpeedValue, float duration)
        {
            return base.Create(totalSpeedValue, duration);
        }

        #endregion
    }

    public SpeedOverrideEffect(float totalSpeedValue, float duration)
    {
        TotalSpeedValue = totalSpeedValue;
        Duration = duration;
    }

    public float TotalSpeedValue { get; set; }

    public override StatusEffectType Type
    {
        get { return StatusEffectType.SpeedOverrideEffect; }
    }

    public override void Apply(IEntityWithStats entity)
    {
        entity.AddStatMod(StatId.Speed, StatModType.Override, TotalSpeedValue);
    }

    public override void Remove(IEntityWithStats entity)
    {
        // Passes the same stat, modifier type and value that Apply added, so the pair only matches
        // while TotalSpeedValue is unchanged between the two calls.
        entity.RemoveStatMod(StatId.Speed, StatModType.Override, TotalSpeedValue);
    }
}
}
