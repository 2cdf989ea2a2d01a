/*
 * Server health snapshot: the health value and the time it was recorded.
 */
namespace Crashers {
  public class PlayerHealthData {
    public int CurrentHealth;
    public long LastUpdateTime;
  }
}
