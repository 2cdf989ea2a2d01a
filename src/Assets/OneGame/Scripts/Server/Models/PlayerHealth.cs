/*
 * Tracks player health between server updates. SetValues loads the balance limits and the server's
 * health snapshot, and UpdateValues refreshes that snapshot. The properties derive regenerated
 * health, time to full health, and low, normal or overdrive state from it. SetValues must run
 * first, because every health read goes through the cloned PlayerHealthStats it creates. The
 * transition checks compare the current state with HealthBeforeLastChange, which callers set.
 */
using System;
using UnityEngine;

namespace Crashers {
  public class PlayerHealth {

    public int FullHealth;
    public int OverdriveHealth;

    /// <summary>
    /// Static and writable, so the threshold is shared by every instance.
    /// </summary>
    public static int LOW_HEALTH_THRESHOLD = 25;

    private float _healthRegenTime;
    public float HealthRegenTime {
      // Reading 0 while regen is disabled makes both the regen gain and the time to full health
      // come out as 0.
      get { return RegenEnabled ? _healthRegenTime : 0; }
      set { _healthRegenTime = value; }
    }

    public float HealthBeforeLastChange;
    public long LastUpdateTime;

    PlayerHealthStats PlayerHealthStats;

    bool RegenEnabled = true;

    /// <summary>
    /// Calculate the HealthGained since the last update.
    /// On every call the class recalculates the HealthGained from 
    /// LastUpdateTime.
    /// </summary>
    public int HealthGainedSinceLastUpdate {
      get {
        long newUpdateTime = TimeProvider.UnixTimeUTC;
        long elapsedTime = newUpdateTime - LastUpdateTime;

        // Dont divide by zero.
        if (HealthRegenTime == 0)
          return 0;

        // Whole health points regenerated since LastUpdateTime, e.g. 250 elapsed over a regen time
        // of 60 gives floor(4.17) = 4.
        return (int)Math.Floor((elapsedTime / HealthRegenTime));
      }
    }

    public float CurrentHealth {
      get { return PlayerHealthStats.CurrentHealth; }
    }

    /// <summary>
    /// The Last Health Known plus the Health which should be gained.
    /// </summary>
    public int UpdatedCurrentHealth {
      get {
        // Overdrive health does not regenerate, so only the stored value is rounded.
        if (HasOverdrive)
          return (int)Math.Round(CurrentHealth);

        var health = (int)Math.Round(CurrentHealth + HealthGainedSinceLastUpdate);

        // Capped at FullHealth, e.g. 80 stored plus 30 gained with FullHealth 100 gives 100.
        return Math.Min(health, FullHealth);
      }
    }

    public int HealthMissing {
      // Uses the stored health, not the regenerated one, and is negative in overdrive.
      get { return FullHealth - (int)Math.Round(CurrentHealth); }
    }

    public double SecondsSinceUpdateUntilFullHealthReached {
      // Missing points times regen time per point, counted from LastUpdateTime, e.g. 20 missing at
      // 60 gives 1200.
      get { return Math.Floor(HealthMissing * HealthRegenTime); }
    }

    public long SecondsUntilFullHealthReached {
      // Goes negative once the full-health time has passed.
      get { return TimeFullHealthReached - TimeProvider.UnixTimeUTC; }
    }
    
    public long TimeFullHealthReached {
      get { return LastUpdateTime + (long)SecondsSinceUpdateUntilFullHealthReached; }
    }

    public bool HasLowHealth {
      // Uses regen-updated health, while HasOverdrive and GainedOverdrive use the stored value.
      get { return UpdatedCurrentHealth < LOW_HEALTH_THRESHOLD; }
    }

    public bool HasOverdrive {
      get { return CurrentHealth > FullHealth; }
    }

    public bool HasNormalHealth {
      get { return !HasLowHealth && !HasOverdrive; }
    }

    public bool GainedOverdrive {
      get {
        bool previousWasNotOverdrive = HealthBeforeLastChange <= FullHealth;
        return previousWasNotOverdrive && HasOverdrive;
      }
    }

    public bool HealthChangedToNormal {
      get {
        bool previousWasLowHealth = HealthBeforeLastChange < LOW_HEALTH_THRESHOLD;
        bool previousWasOverdrive = HealthBeforeLastChange > FullHealth;

        bool healthChangedFromLowToNormal = previousWasLowHealth && HasNormalHealth;
        bool healthChangedFromOverdriveToNormal = previousWasOverdrive && HasNormalHealth;

        return healthChangedFromLowToNormal || healthChangedFromOverdriveToNormal;
      }
    }

    public bool DroppedToLowHealth {
      get {
        bool previousWasNotLow = HealthBeforeLastChange >= LOW_HEALTH_THRESHOLD;
        return previousWasNotLow && HasLowHealth;
      }
    }

    public bool HasEnoughHealthToRace(float raceCost) {
      var currentHealth = UpdatedCurrentHealth;
      return currentHealth >= raceCost;
    }

    public void SetValues(IBalanceDataProvider balanceDataProvider, PlayerHealthData data) {
      // Cloned so that setting CurrentHealth does not alter the shared balance data.
      PlayerHealthStats = balanceDataProvider.PlayerHealthBalanceData.PlayerHealthStats.Clone();
      PlayerHealthStats.CurrentHealth = data.CurrentHealth;

      LastUpdateTime = data.LastUpdateTime;
      FullHealth = balanceDataProvider.PlayerHealthBalanceData.FullHealth;
      OverdriveHealth = balanceDataProvider.PlayerHealthBalanceData.OverdriveHealth;
      HealthRegenTime = balanceDataProvider.PlayerHealthBalanceData.HealthRegenDuration;
    }

    public void DisableRegen() {
      RegenEnabled = false;
    }

    public void EnableRegen() {
      RegenEnabled = true;
    }

    public void UpdateValues(PlayerHealthData data) {
      PlayerHealthStats.CurrentHealth = data.CurrentHealth;
      LastUpdateTime = data.LastUpdateTime;
    }

    void DebugHealthInfo() {
      Debug.LogError("[CurrentHealth-" + CurrentHealth +
       "][FullHealth-" + FullHealth + "][OverdriveHealth-" + OverdriveHealth + "][HealthRegenTime-" + HealthRegenTime + "]" +
       "[HealthBeforeLastChange-" + HealthBeforeLastChange +
       "][LastUpdateTime-" + LastUpdateTime + "]");
    }
  }
}
