/*
 * A status effect that adds its stat mods to an entity and later removes them. Additive mods are
 * converted to flat ones scaled by the entity's impact force at apply time.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Collections.Generic;
using UnityEngine;

namespace Crashers
{
	public class PowerUpStatusEffect : IStatusEffect
	{

		/// <summary>
		/// Starts with an empty handler, so raising it needs no null check.
		/// </summary>
		public event System.Action<PowerUpStatusEffect> OnEffectExpired = delegate { };

		[JsonConverter(typeof(StringEnumConverter))]
		public StatusEffectType Type { get; set; }

		public float Duration { get; set; }

		[JsonIgnore]
	    public int MaxStacks { get { return int.MaxValue; } }

	    public List<StatMod> StatMods { get; set; }

		private readonly List<float> saveStatModValue = new List<float>();
		private readonly List<StatModType> savedStatModType = new List<StatModType>();

		/// <summary>
		/// Saves each mod's original value and type by index. For example, impact force 1000 plus
		/// speed 200 turns an Additive 0.1 into BaseFlat 120. The changed mod is written back so
		/// Remove takes away the same value, and each Apply needs one Remove before the next.
		/// </summary>
		public void Apply(IEntityWithStats entity)
		{
			for (int i = 0; i < StatMods.Count; i++)
			{
				StatMod statMod = StatMods[i];

				saveStatModValue.Add(statMod.Value);
				savedStatModType.Add(statMod.ModType);

				if(statMod.ModType == StatModType.Additive)
				{

					float statModifyingValue1 = entity.GetStatValue(StatId.ImpactForce, 0);
					float statModifyingValue2 = entity.GetStatValue(StatId.ImpactForceSpeed, 0);
					statMod.Value = (statModifyingValue1 + statModifyingValue2) * statMod.Value;
					statMod.ModType = StatModType.BaseFlat;

				}

				entity.AddStatMod(statMod);
				StatMods[i] = statMod;
			}
		}

		/// <summary>
		/// Removes the converted mods, restores the saved originals by index, clears the saves,
		/// then raises OnEffectExpired.
		/// </summary>
		public void Remove(IEntityWithStats entity)
		{
			for (int i = 0; i < StatMods.Count; i++)
			{
				StatMod statMod = StatMods[i];

				entity.RemoveStatMod(statMod);

				statMod.Value = saveStatModValue[i];
				statMod.ModType = savedStatModType[i];

				StatMods[i] = statMod;
			}

			saveStatModValue.Clear();
			savedStatModType.Clear();

			OnEffectExpired(this);
		}

		/// <summary>
		/// Every effect compares equal to every other.
		/// </summary>
		public int CompareTo(IStatusEffect other)
		{
			return 0;
		}

		/// <summary>
		/// Copies the mods through StatMod's copy constructor; subscribers and saved values are not
		/// copied.
		/// </summary>
		public PowerUpStatusEffect Clone()
		{
			PowerUpStatusEffect powerUpStatusEffect = new PowerUpStatusEffect();

			powerUpStatusEffect.StatMods = new List<StatMod>();

			foreach (StatMod statMod in this.StatMods)
			{
				powerUpStatusEffect.StatMods.Add(new StatMod(statMod));
			}

			powerUpStatusEffect.Duration = this.Duration;

			powerUpStatusEffect.Type = this.Type;

			return powerUpStatusEffect;
		}
	}
}
