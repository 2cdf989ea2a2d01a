/*
 * Exposes player health values as stats of an EntityWithStats, read through GetStatValue and
 * written with SetBaseValue. The injected constructor serves Zenject, and the JsonConverter
 * attribute hands creation during deserialization to ZenjectCreationConverter. The copy
 * constructor backs Clone.
 */
using System;
using Zenject;
using Newtonsoft.Json;

namespace Crashers {
  [JsonConverter(typeof(Happy.Utils.ZenjectCreationConverter<PlayerHealthStats>))]
  public class PlayerHealthStats : EntityWithStats {

    [Inject]
    public PlayerHealthStats(ITimeProvider timeProvider) : base(timeProvider) {
    }
    
    public PlayerHealthStats(PlayerHealthStats other) : base(other) {
    }

    public float MaxHealth {
      get { return GetStatValue(StatId.MaxHealth, 0f); }
      set { SetBaseValue(StatId.MaxHealth, value); }
    }

    public float FullHealth {
      get { return GetStatValue(StatId.FullHealth, 0f); }
      set { SetBaseValue(StatId.FullHealth, value); }
    }

    public float MinHealth {
      get { return GetStatValue(StatId.MinHealth, 0f); }
      set { SetBaseValue(StatId.MinHealth, value); }
    }

    public float HealthRegenDuration {
      get { return GetStatValue(StatId.HealthRegenDuration, 0f); }
      set { SetBaseValue(StatId.HealthRegenDuration, value); }
    }

    public float CurrentHealth {
      get { return GetStatValue(StatId.CurrentHealth, 0f); }
      set { SetBaseValue(StatId.CurrentHealth, value); }
    }

    public static PlayerHealthStats operator -(PlayerHealthStats x, PlayerHealthStats y) {
      // Builds a new instance sharing x's TimeProvider and sets each of the five values to x minus
      // y, e.g. CurrentHealth 80 minus 50 gives 30.
      PlayerHealthStats result = new PlayerHealthStats(x.TimeProvider);

      result.MaxHealth = x.MaxHealth - y.MaxHealth;
      result.FullHealth = x.FullHealth - y.FullHealth;
      result.MinHealth = x.MinHealth - y.MinHealth;
      result.HealthRegenDuration = x.HealthRegenDuration - y.HealthRegenDuration;
      result.CurrentHealth = x.CurrentHealth - y.CurrentHealth;

      return result;
    }

    public PlayerHealthStats Clone()
    {
      // Copies through the base copy constructor; PlayerHealth.SetValues uses it to detach the
      // stats from balance data.
      return new PlayerHealthStats(this);
    }
  }
}
