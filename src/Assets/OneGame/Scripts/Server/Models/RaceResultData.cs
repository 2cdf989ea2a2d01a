/*
 * Race outcome data: bonus rewards per category, the boss reward, zone gain and both impact
 * forces, with RewardData describing each reward's contents.
 */
using System.Collections.Generic;

namespace Crashers {
  public class RaceResultData {
    public RewardData VictoryBonus;
    public RewardData PedBonus;
    public RewardData GearShiftBonus;
    public RewardData LaunchBonus;
    public RewardData SponsorBonus;
    public RewardData ZoneBonus;
    public RewardData PerfectRunBonus;
    public BossRewardData BossRewardData;
    public float ZoneOwnershipGain;

    public float PlayerImpactForce;
    public float EnemyImpactForce;
    public int CrashIntensity;
    public string RaceId;
    public string ZoneId;

    /// <summary>
    /// Ties count as a win, e.g. both forces at 5 gives true.
    /// </summary>
    public bool PlayerIsWinner { get { return PlayerImpactForce >= EnemyImpactForce; } }
  }

  public class RewardData {
    /// <summary>
    /// Material and PUp counts keyed by id.
    /// </summary>
    public Dictionary<string, int> Materials;
    public Dictionary<string, int> PUps;
    public Currency Currency;
    public Dictionary<string, MaterialData> RewardMaterials;
    public int Experience;
  }
}
