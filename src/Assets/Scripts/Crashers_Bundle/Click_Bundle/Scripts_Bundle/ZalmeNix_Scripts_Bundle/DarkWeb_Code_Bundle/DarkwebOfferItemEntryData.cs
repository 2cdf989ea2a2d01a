/*
 * Groups header and subheader item lists with a description localization ID. The lists are stored
 * as passed, not copied, so later changes made by the caller show through.
 */
using System.Collections.Generic;

namespace Crashers {
  public class DarkwebOfferItemEntryData {
    public DarkwebOfferItemEntryData(List<DarkwebOfferItemData> headerItems, List<DarkwebOfferItemData> subheaderItems, string itemDescriptionLocalizationId) {
      this.HeaderItems = headerItems;
      this.SubheaderItems = subheaderItems;
      this.ItemDescriptionLocalizationId = itemDescriptionLocalizationId;
    }

    public List<DarkwebOfferItemData> HeaderItems { get; private set; }
    public List<DarkwebOfferItemData> SubheaderItems { get; private set; }
    public string ItemDescriptionLocalizationId { get; private set; }
  }
}
