/*
 * A status effect that changes nothing: Apply and Remove are empty, MaxStacks is 1, and CompareTo
 * always returns 0, so stacks of it have no defined order when sorted. The default constructor
 * makes it last forever.
 */
using System;

namespace Crashers
{
    public class DummyEffect : StatusEffectBase, IStatusEffect
    {
        public DummyEffect()
        {
            // An infinite duration makes AddEffect store an infinite expiration, so
            // RemoveExpiredEffects never drops it.
            Duration = float.PositiveInfinity;
        }

        public DummyEffect(StatusEffectType type, float duration)
        {
            Type = type;
            Duration = duration;
        }

        public StatusEffectType Type { get; set; }
        public float Duration { get; set; }
        public int MaxStacks { get { return 1; } }

        public void Apply(IEntityWithStats entity)
        {

        }

        public void Remove(IEntityWithStats entity)
        {

        }

        public int CompareTo(IStatusEffect other)
        {
            return 0;
        }
    }
}
