/*
 * Immutable pair of a localization ID for an item's name and the amount of that item.
 */
namespace Crashers {
  public class DarkwebOfferItemData {
    public DarkwebOfferItemData(string itemNameLocalizationId, int itemAmount) {
      this.ItemNameLocalizationId = itemNameLocalizationId;
      this.ItemAmount = itemAmount;
    }

    public string ItemNameLocalizationId { get; private set; }
    public int ItemAmount { get; private set; }
  }
}
