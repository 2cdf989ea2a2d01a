/*
 * Base for the timed offers, holding offer, rotation and category IDs plus remaining seconds. All
 * four are set once by the constructor, and the seconds value is stored as given.
 */
namespace Crashers {
  public class TimedOfferData {
    public TimedOfferData(string offerId, string rotationId, string category, int remainingDurationInSeconds) {
      this.OfferId = offerId;
      this.RotationId = rotationId;
      this.Category = category;
      this.RemainingDurationInSeconds = remainingDurationInSeconds;
    }

    public string OfferId { get; private set; }
    public string RotationId { get; private set; }
    public string Category { get; private set; }
    public int RemainingDurationInSeconds { get; private set; }
  }
}
