using System;

namespace Crashers
{
/// <summary>
/// Effect base for a basic implementation of StatusEffectBase with IStatusEffect specific values.
/// </summary>
public abstract class EffectBase : StatusEffectBase, IStatusEffect, IComparable<IStatusEffect>
{
    #region IStatusEffect implementation

    public float Duration { get; set; }

    /// <summary>
    /// No limit on how many of these effects can stack.
    /// </summary>
    public int MaxStacks
    {
        get { return int.MaxValue; }
    }

    #endregion

    #region abstract IStatusEffect members

    public abstract StatusEffectType Type { get; }

    public abstract void Apply(IEntityWithStats entity);

    public abstract void Remove(IEntityWithStats entity);

    /// <summary>
    /// Every effect compares equal, so a sort gets no ordering from the effects themselves.
    /// </summary>
    public int CompareTo(IStatusEffect other)
    {
        return 0;
    }

    #endregion
}
}
