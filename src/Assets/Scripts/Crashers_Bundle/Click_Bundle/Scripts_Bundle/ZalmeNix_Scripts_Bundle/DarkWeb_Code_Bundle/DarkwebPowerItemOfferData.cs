/*
 * Extends TimedOfferData with a power item ID and a float discount percentage, both set only in
 * the constructor.
 */
namespace Crashers {
  public class DarkwebPowerItemOfferData : TimedOfferData {
    public DarkwebPowerItemOfferData(string offerId, string rotationId, string category, int remainingDurationInSeconds, string powerItemId, float discountPercentage) : base(offerId, rotationId, category, remainingDurationInSeconds) {
      this.PowerItemId = powerItemId;
      this.DiscountPercentage = discountPercentage;
    }

    public string PowerItemId { get; private set; }
    public float DiscountPercentage { get; private set; }
  }
}
