/*
 * Player level progress; new instances start at level 1 needing 10 experience.
 */
namespace Crashers {
  public class PlayerExperienceData {
    public int Experience;
    public int ExperienceToNextLevel = 10;
    public int Level = 1;
    public bool LevelCanClaim;
    public Currency UnclaimedCurrency;
  }
}
