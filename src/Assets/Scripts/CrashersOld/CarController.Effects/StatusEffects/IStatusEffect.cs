/*
 * Status effect with a type, duration and stack limit, applied to and removed from entities, and
 * comparable to other effects.
 */
using System;

using UnityEngine;

namespace Crashers
{
	public interface IStatusEffect : IComparable<IStatusEffect>
	{
		StatusEffectType Type { get; }

		float Duration { get; }

		int MaxStacks { get; }

		void Apply(IEntityWithStats entity);

		void Remove(IEntityWithStats entity);
	}
}
