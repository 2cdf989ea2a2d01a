/*
 * Daily bonus position by tier and day, and whether claiming is allowed.
 */
namespace Crashers {
  public class DailyBonusData {
    public int Tier;
    public int Day;
    public bool CanClaim;
  }
}
