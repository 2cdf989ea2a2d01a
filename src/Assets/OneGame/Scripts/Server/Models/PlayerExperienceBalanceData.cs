/*
 * Balance data giving the currency granted as a level-up reward.
 */
namespace Crashers {
  public class PlayerExperienceBalanceData {
    public LevelupReward LevelupReward;
  }

  public class LevelupReward {
    public Currency Currency;
  }
}
