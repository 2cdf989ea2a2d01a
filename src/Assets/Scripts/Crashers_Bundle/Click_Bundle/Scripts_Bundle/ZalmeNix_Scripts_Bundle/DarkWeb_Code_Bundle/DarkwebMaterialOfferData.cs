/*
 * Extends TimedOfferData with a material ID and an integer discount cost, both set only by the
 * constructor.
 */
namespace Crashers {
  public class DarkwebMaterialOfferData : TimedOfferData {
    public DarkwebMaterialOfferData(string offerId, string rotationId, string category, int remainingDurationInSeconds, string materialId, int discountCost) : base(offerId, rotationId, category, remainingDurationInSeconds) {
      this.MaterialId = materialId;
      this.DiscountCost = discountCost;
    }

    public string MaterialId { get; private set; }
    public int DiscountCost { get; private set; }
  }
}
