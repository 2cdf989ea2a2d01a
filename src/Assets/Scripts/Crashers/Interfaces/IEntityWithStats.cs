/*
 * An entity holding stats keyed by StatId, which change through stat mods and status effects. Mods
 * can be given as objects or as an id, type and value. Effects can be removed one at a time, by
 * predicate, or as the expired ones, which come back as a list. GetStatValue takes a default that
 * is zero unless given.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

namespace Crashers
{
	public interface IEntityWithStats
	{
		Dictionary<StatId, Stat> Stats { get; }

		void CopyStat(StatId statId, Stat stat);

		float GetStatValue(StatId statId, float defaultValue = 0.0f);

		void SetBaseValue(StatId statId, float value);

		void AddStatMod(StatMod statMod);

		void RemoveStatMod(StatMod statMod);

		void AddStatMod(StatId statId, StatModType modType, float value);

		void RemoveStatMod(StatId statId, StatModType modType, float value);

		void AddEffect(IStatusEffect effect);

		bool HasEffect(StatusEffectType effectType);

		int NumEffectStacks(StatusEffectType effectType);

		void RemoveEffect(IStatusEffect effect);

		void RemoveAllEffects(Predicate<IStatusEffect> condition);

		List<IStatusEffect> RemoveExpiredEffects();

		List<string> StatusEffectInfo { get; }

		List<string> StatModInfo { get; }

		List<string> StatInfo { get; }

		List<IStatusEffect> GetActiveEffects();
	}
}
