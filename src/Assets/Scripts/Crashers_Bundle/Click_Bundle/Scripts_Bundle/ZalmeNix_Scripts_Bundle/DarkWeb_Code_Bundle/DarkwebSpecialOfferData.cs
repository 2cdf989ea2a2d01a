/*
 * Extends TimedOfferData with a Currency price, a purchasable flag, and header, subheader and
 * description localization IDs. It also holds a list of item entries, each with its own header and
 * subheader item lists.
 */
using System.Collections.Generic;

namespace Crashers {
  public class DarkwebSpecialOfferData : TimedOfferData {
    /// <summary>
    /// The items list is kept as passed, without a copy.
    /// </summary>
    public DarkwebSpecialOfferData(string offerId, string rotationId, string category, int remainingDurationInSeconds, Currency price, bool canBePurchased, string headerLocalizationId, string subheaderLocalizationId, string descriptionLocalizationId, List<DarkwebOfferItemEntryData> items) : base(offerId, rotationId, category, remainingDurationInSeconds) {
      this.HeaderLocalizationId = headerLocalizationId;
      this.SubheaderLocalizationId = subheaderLocalizationId;
      this.DescriptionLocalizationId = descriptionLocalizationId;
      this.CanBePurchased = canBePurchased;
      this.Price = price;
      this.Items = items;
    }

    public string HeaderLocalizationId { get; private set; }
    public string SubheaderLocalizationId { get; private set; }
    public string DescriptionLocalizationId { get; private set; }
    public Currency Price { get; private set; }
    public bool CanBePurchased { get; private set; }
    public List<DarkwebOfferItemEntryData> Items { get; private set; }
  }
}
