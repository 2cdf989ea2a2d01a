/*
 * Daily quest display ids, progress and reward.
 */
namespace Crashers {
  public class DailyQuestData {
    public string Id;
    public bool IsCompleted;
    public bool IsCollected;
    public bool IsNew;
    public string TitleId;
    public string DescriptionId;
    public string ImgId;
    public string ProgressStyle;
    public int Progress;
    public int ProgressTarget;
    public int RemainingDurationSeconds;
    public RewardData Reward;

    /// <summary>
    /// Uses the stored IsCompleted flag rather than comparing Progress with ProgressTarget;
    /// collectable only while not yet collected.
    /// </summary>
    public bool CanBeCollected { get { return IsCompleted && !IsCollected; } }
  }
}
