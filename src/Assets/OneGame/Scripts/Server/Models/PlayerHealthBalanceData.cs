using System.Collections.Generic;

namespace Crashers {
  public class PlayerHealthBalanceData {
    public int OverdriveHealth;
    public int FullHealth;
    public int MinHealth;
    public int AdvertReward;
    /// <summary>
    /// Time per health point; PlayerHealth divides the elapsed time by it.
    /// </summary>
    public float HealthRegenDuration;

    /// <summary>
    /// Currencies that could be spend on charging PlayerHealth to more than 100% (OverdriveHealth)
    /// <c>OverchargeCosts</c> contains a list of <c>Currency</c> entries. Currently there are 2
    /// entries in the list, first entry = currencyCost, second = Overhealth PU cost.
    /// </summary>
    public List<Currency> OverchargeCosts;

    public List<Currency> StandardRepairCosts;
    public List<MaterialHealthRepairInfo> HealthMaterialCost;

    public PlayerHealthStats PlayerHealthStats;

    public class PlayerOverdriveCosts {
      public Currency CurrencyCost;
    }

    /// <summary>
    /// A struct, so entries read from HealthMaterialCost are copies; replace the list item to
    /// change a value.
    /// </summary>
    public struct MaterialHealthRepairInfo {
      public string Id;
      public string ImgId;
      public float Value;
    }
  }
}
