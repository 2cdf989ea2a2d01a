/*
 * Keeps per-entity stats keyed by StatId, and a list of status effects. Each effect is wrapped
 * with an enabled flag and an absolute expiration time from the ITimeProvider. Stat mods are
 * appended to a stat's lists and the stat is recalculated at once. Effects are added disabled.
 * EnforceEffectStackLimit then decides per effect type which ones are applied: after sorting, all
 * but the last maxStacks are removed from the entity and the rest are applied. Expiry happens only
 * when RemoveExpiredEffects is called. Text properties describe stats, mods and effects.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;
using Random = System.Random;

namespace Crashers
{
    /// <summary>
    /// IsEnabled records whether Apply has run on the entity without a matching Remove.
    /// </summary>
    class EffectWithFlag : IComparable<EffectWithFlag>
    {
        public IStatusEffect Effect;
        public bool IsEnabled;
        public float ExpirationTime;

        public EffectWithFlag(IStatusEffect effect, bool isEnabled, float expirationTime)
        {
            Effect = effect;
            IsEnabled = isEnabled;
            ExpirationTime = expirationTime;
        }

        public int CompareTo(EffectWithFlag other)
        {
            // Ordering comes from the effect itself; EnforceEffectStackLimit disables the ones
            // that sort first.
            return Effect.CompareTo(other.Effect);
        }
    }

    /// <summary>
    /// Represents an entity that has Stats and can be affected by StatMods and StatusEffects.
    /// </summary>
    public abstract class EntityWithStats : IEntityWithStats
    {
        private const string LOG_TAG = "EntityWithStats";
        protected ITimeProvider TimeProvider;
        /// <summary>
        /// Holds every added effect, enabled or not, until it expires or is removed.
        /// </summary>
        private List<EffectWithFlag> Effects = new List<EffectWithFlag>();

        public EntityWithStats(ITimeProvider timeProvider)
        {
            Stats = new Dictionary<StatId, Stat>(new StatEqualityComparer());
            TimeProvider = timeProvider;
        }

        /// <summary>
        /// Stats are copied through Stat.Copy. The effect wrappers are new but share the same
        /// IStatusEffect instances, and their flags are copied without calling Apply, because the
        /// copied stats already carry the mods of enabled effects.
        /// </summary>
        protected EntityWithStats(EntityWithStats other)
        {
            Stats = new Dictionary<StatId, Stat>(new StatEqualityComparer());
            foreach(var kvp in other.Stats)
                Stats.Add(kvp.Key, kvp.Value.Copy());

            Effects = new List<EffectWithFlag>();
            foreach (var effect in other.Effects)
                Effects.Add(new EffectWithFlag(effect.Effect, effect.IsEnabled, effect.ExpirationTime));

            TimeProvider = other.TimeProvider;
        }

        public Dictionary<StatId, Stat> Stats { get; private set; }

        public void CopyStat(StatId statId, Stat stat)
        {
            // Dictionary.Add throws if the stat already exists.
            Stats.Add(statId, stat.Copy());
        }

        public float GetStatValue(StatId statId, float defaultValue = 0)
        {
            if(Stats.ContainsKey(statId))
                return Stats[statId].Value;
            return defaultValue;
        }

        public void SetBaseValue(StatId statId, float value)
        {
		    // The first set creates an empty stat, so this is the way to introduce a new StatId.
		    if (!Stats.ContainsKey (statId)) {
			    Stats.Add (statId, new Stat ());
		    }
            Stats[statId].BaseValue = value;
            Stats[statId].Recalculate();
        }

        public void RecalculateStats()
        {
            foreach(var stat in Stats.Values)
                stat.Recalculate();
        }

        public void AddStatMod(StatMod mod)
        {
            AddStatMod(mod.StatId, mod.ModType, mod.Value);
        }

        public void RemoveStatMod(StatMod mod)
        {
            RemoveStatMod(mod.StatId, mod.ModType, mod.Value);
        }

        public void AddStatMod(StatId statId, StatModType modType, float value)
        {
            // Stats[statId] throws KeyNotFoundException for a stat that was never created; a
            // modType not listed only triggers a recalculation.
            switch(modType)
            {
                case StatModType.BaseFlat:
                    Stats[statId].BaseFlatMods.Add(value);
                    break;

                case StatModType.Additive:
                    Stats[statId].AdditiveMods.Add(value);
                    break;

                case StatModType.Multiplicative:
                    Stats[statId].MultiplicativeMods.Add(value);
                    break;

                case StatModType.Flat:
                    Stats[statId].FlatMods.Add(value);
                    break;

                case StatModType.Override:
                    Stats[statId].OverrideMods.Add(value);
                    break;
            }

            Stats[statId].Recalculate();
        }

        public void RemoveStatMod(StatId statId, StatModType modType, float value)
        {
            switch (modType)
            {
                case StatModType.BaseFlat:
                    // List.Remove drops the first exactly equal float and ignores a value that is
                    // not there, so the value passed must equal the one that was added.
                    if (!Stats[statId].BaseFlatMods.Remove(value))
                    {
                    }
                    break;

                case StatModType.Additive:
                    if (!Stats[statId].AdditiveMods.Remove(value))
                    {
                    }
                    break;

                case StatModType.Multiplicative:
                    if (!Stats[statId].MultiplicativeMods.Remove(value))
                    {
                    }
                    break;

                case StatModType.Flat:
                    if (!Stats[statId].FlatMods.Remove(value))
                    {
                    }
                    break;
                
                case StatModType.Override:
                    if (!Stats[statId].OverrideMods.Remove(value))
                    {
                    }
                    break;
            }

            Stats[statId].Recalculate();
        }

        public void AddEffect(IStatusEffect effect)
        {
            // An infinite duration gives an infinite expiration, so the effect never expires.
            var expirationTime = TimeProvider.Time + effect.Duration;
            Effects.Add(new EffectWithFlag(effect, false, expirationTime));
            // Example: MaxStacks 2 with two enabled effects; after this add there are three, so
            // the one that sorts first is removed and disabled and the other two are applied.
            EnforceEffectStackLimit(effect.Type, effect.MaxStacks);
        }

        public bool HasEffect(StatusEffectType type)
        {
            return NumEffectStacks(type) > 0;
        }

        public int NumEffectStacks(StatusEffectType type)
        {
            // Disabled stacks waiting beyond the limit are not counted.
            return Effects.Count(e => e.Effect.Type == type && e.IsEnabled);
        }

        public void RemoveEffect(IStatusEffect effect)
        {
            // Matches by reference, so only this exact instance is removed.
            RemoveAllEffects(e => e == effect);
        }

        public void RemoveAllEffects(Predicate<IStatusEffect> condition)
        {
            // FindAll makes a separate list, so Effects can be changed inside the loop.
            var effectMatches = Effects.FindAll(e => condition(e.Effect));
            foreach (var effectData in effectMatches)
            {
                if (effectData.IsEnabled)
                    effectData.Effect.Remove(this);
                Effects.Remove(effectData);
                // Enforcing the limit after each removal lets a disabled stack of the same type
                // take the freed slot.
                EnforceEffectStackLimit(effectData.Effect.Type, effectData.Effect.MaxStacks);
            }
        }

        public List<IStatusEffect> GetActiveEffects()
        {
            List<IStatusEffect> effects = new List<IStatusEffect>();
            foreach (var effectData in Effects)
            {
                if (effectData.IsEnabled)
                    effects.Add (effectData.Effect);
            }

            return effects;
        }

        public List<string> StatusEffectInfo
        {
            get
            {
                List<string> text = new List<string>();
                foreach (var effectData in Effects)
                {
                    string effectInfo = effectData.Effect.Type + ": ";

                    if (effectData.Effect.MaxStacks != 1)
                        effectInfo += NumEffectStacks(effectData.Effect.Type) + " / " + effectData.Effect.MaxStacks + " stacks, ";

                    if (float.IsInfinity(effectData.Effect.Duration))
                        effectInfo += "Infinite, ";
                    else
                        effectInfo += effectData.Effect.Duration + "sec";

                    text.Add (effectInfo + (effectData.IsEnabled ? "" : " (inactive)"));
                }

                return text;
            }
        }

        public List<string> StatModInfo
        {
            get
            {
                var text = new List<string>();
                foreach (var id in Stats.Keys)
                {
                    var stat = Stats[id];

                    foreach (var mod in stat.BaseFlatMods)
                        text.Add(id + " base + " + mod);

                    foreach (var mod in stat.AdditiveMods)
                        text.Add(id + " +" + (int)(mod * 100) + "%");

                    foreach (var mod in stat.MultiplicativeMods)
                        text.Add(id + " x" + mod);

                    foreach (var mod in stat.FlatMods)
                        text.Add(id + " + " + mod);

                    foreach (var mod in stat.OverrideMods)
                        text.Add(id + " overridden to " + mod);
                }

                return text;
            }
        }

        public List<string> StatInfo
        {
            get
            {
                var text = new List<string>();
                foreach (var id in Stats.Keys)
                {
                    var stat = Stats[id];
                    text.Add(id + ": " + stat.Value + " (base " + stat.BaseValue + ")");
                }

                return text;
            }
        }

        /// <summary>
        /// Removes any status effect expired by time and returns the expired list, if any.
        /// </summary>
        /// <returns>List of removed effects, or null if nothing was removed.</returns>
        public List<IStatusEffect> RemoveExpiredEffects()
        {
            // Created only when something expires, so a call with no expiries allocates nothing.
            List<EffectWithFlag> expiredEffects = null;
            Dictionary<StatusEffectType, int> maxStackPerType = null;

            int count = Effects.Count;
            for (int i = 0; i < count; i++)
            {
                var effectData = Effects[i];
                // Strict comparison: an effect stays while the time equals its expiration.
                if (effectData.ExpirationTime < TimeProvider.Time)
                {
                    if (effectData.IsEnabled)
                    {
                        effectData.Effect.Remove(this);
                    }
                    if (expiredEffects == null)
                    {
                        expiredEffects = new List<EffectWithFlag>();
                        maxStackPerType = new Dictionary<StatusEffectType, int>();
                    }

                    expiredEffects.Add(effectData);
                    // If several expired effects share a type, the last one's MaxStacks is used.
                    maxStackPerType[effectData.Effect.Type] = effectData.Effect.MaxStacks;
                }
            }

            if (expiredEffects == null)
            {
                return null;
            }

            for (int i = 0; i < expiredEffects.Count; i++)
            {
                // Removal waits until the indexed scan is finished, so the loop indices stay
                // valid.
                Effects.Remove(expiredEffects[i]);
            }

            foreach (var kvp in maxStackPerType)
            {
                var type = kvp.Key;
                var maxStacks = kvp.Value;
                // Enforcing again lets disabled stacks of the expired types become active.
                EnforceEffectStackLimit(type, maxStacks);
            }

            // Includes expired effects that were never enabled.
            return expiredEffects.ConvertAll(e => e.Effect);
        }

        /// <summary>
        /// Removes the oldest effects of <b>type</b> until effects of <b>type</b> are constrained to <b>maxStacks</b>.
        /// </summary>
        /// <param name="type"></param>
        /// <param name="maxStacks"></param>
        private void EnforceEffectStackLimit(StatusEffectType type, int maxStacks)
        {
            // Sorts a separate list; the order of Effects is not changed.
            List<EffectWithFlag> effectsOfType = Effects.Where(e => e.Effect.Type == type).ToList();
            effectsOfType.Sort();

            // Example: 3 effects and maxStacks 2 give 1 to disable; with 1 effect, Max keeps the
            // count at 0 instead of -1.
            var numEffectsToBeDisabled = Mathf.Max(0, effectsOfType.Count - maxStacks);

            for (int i = 0; i < numEffectsToBeDisabled; i++)
            {
                if (effectsOfType[i].IsEnabled)
                {
                    // Remove runs only for enabled effects, so a stack is never removed twice.
                    effectsOfType[i].Effect.Remove(this);
                    effectsOfType[i].IsEnabled = false;
                }
            }
            for (int i = numEffectsToBeDisabled; i < effectsOfType.Count; i++)
            {
                if (!effectsOfType[i].IsEnabled)
                {
                    // Apply runs only for disabled ones, so an effect already active is not
                    // applied again.
                    effectsOfType[i].Effect.Apply(this);
                    effectsOfType[i].IsEnabled = true;
                }
            }
        }

        /// <summary>
        /// Implements an IEqualityComparer for the StatId enum to prevent boxing.
        /// </summary>
        private class StatEqualityComparer : IEqualityComparer<StatId>
        {
            public bool Equals(StatId b1, StatId b2)
            {
                return b1 == b2;
            }

            public int GetHashCode(StatId bx)
            {
                // The enum's integer value serves as its hash.
                return (int)bx;
            }
        }
    }
}
