/*
 * Daily challenge progress, display ids and reward.
 */
namespace Crashers {
  public class DailyChallengeData {
    public string Id;
    public int Progress;
    public int? LastClaimDate;
    public int Amount;
    public string TitleId;
    public string DescriptionId;
    public string ImgId;
    public RewardData Reward;

    public bool Finished { get { return Progress >= Amount; } }
    /// <summary>
    /// Claimable once Progress reaches Amount and no LastClaimDate is set, e.g. Progress 5 of
    /// Amount 5 with no claim date.
    /// </summary>
    public bool CanBeClaimed { get { return Finished && !Claimed; } }
    public bool Claimed { get { return LastClaimDate != null; } }
  }
}
