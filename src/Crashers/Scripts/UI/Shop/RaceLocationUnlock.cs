/*
 * Plain data holders for the shop. RaceLocationUnlock pairs an unlock type with an unlock id.
 * ShopPackData describes one pack: display text ids, a price given either as a real-currency
 * string or as a gold amount, a category, and the currency, materials and cars it grants. Its
 * derived members turn this data into display values: whether real money is charged, how many
 * units the pack rewards, a price string with currency, and a localized list of the possible
 * rewards.
 */
using System;
using System.Collections.Generic;
using Happy.Feedback_;

namespace Crashers {
    public class RaceLocationUnlock {
        public RaceLocationUnlockType Type;
        public UnlockId UnlockId;

        public RaceLocationUnlock() { }

    }

    public class ShopPackData {

        public enum PackCostType {
            RealCurrency, Gold
        }

        public bool ShowMuchValueBanner;
        public bool ShowHighDemand;
        public string PackImgId;
        public string PackNameLocaId;
        public string PackDescriptionLocaId;

        public string PackContentsNameLocaId;
        public string PackContentsDescriptionLocaId;

        public string CurrencyCost;
        public string CurrencySymbol;
        public string CurrencyCode;

        public int GoldCost;
        public PackCostType CostType;

        public ShopCategories ShopCategory;

        public List<MaterialData> Materials;
        public List<string> Cars;
        public string VirtualGoodShortCode;
        public Currency CurrencyReward;

        //bundle or crate specific
        public bool IsBundle;
        public float CrateRealSavings;
        public float CratePercentageSavings;

        //free materials specific
        public int FreeAmount;

        public float StartTime;
        public float EndTime;

        //link to the discounted crate info, if this is a normal crate
        public string LinkedDiscountedVirtualGoodShortCode;

        /// <summary>
        /// True only for RealCurrency; the Gold cost type gives false.
        /// </summary>
        public bool BoughtWithRealMoney { get { return this.CostType == PackCostType.RealCurrency; } }
        /// <summary>
        /// Packs in the Gold category report CurrencyReward's hard currency; every other category
        /// counts as one unit.
        /// </summary>
        public int RewardAmount {
            get {
                switch(ShopCategory) {
                    case ShopCategories.Gold:
                        return CurrencyReward.HardCurrency;
                    default:
                        return 1;
                }
            }
        }

        public string CurrencyCostsWithSymbol {
            get {
                // With a currency code, CurrencyCost is passed by ref, so this getter can rewrite
                // the stored field before it is parsed with the invariant culture. If parsing
                // fails, currency stays 0 and is still formatted for the code. Without a code, the
                // symbol and the raw cost are joined by one space, so "$" and "4.99" give "$
                // 4.99".
                if(this.CurrencyCode != null) {
                    CurrencyStripper.StripCurrencyConvertToFloat(ref this.CurrencyCost);
                    float currency;
                    float.TryParse(this.CurrencyCost, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out currency);
                    return CurrencyStripper.GetLocalisedPrice(this.CurrencyCode, currency);
                } else {
                    return this.CurrencySymbol + " " + this.CurrencyCost;
                }
            }
        }

        /// <summary>
        /// Builds one string: the localized intro, a colon and a newline, then soft and hard
        /// currency only when above zero, then each material with its amount, its rarity
        /// description and a singular label for amounts of 1 or less, otherwise a plural label,
        /// then each car id localized. Materials and Cars must not be null.
        /// </summary>
        public string getPossibleRewardsAsText(Happy.Localization.ILocalizationService locaService) {
            string rewards = locaService.GetLocalizedText("UI_Shop_CrateContentsIntro") + ": \n ";
            if(CurrencyReward.SoftCurrency > 0) {
                rewards += CurrencyReward.SoftCurrency + "  " + locaService.GetLocalizedText("UI_Cash") + " ";
            }
            if(CurrencyReward.HardCurrency > 0) {
                rewards += "   " + CurrencyReward.HardCurrency + "  " + locaService.GetLocalizedText("UI_Gold");
            }
            foreach(MaterialData material in Materials) {
                rewards += "   " + material.Amount + " " + material.GetRarityDescription + " ";
                rewards += material.Amount <= 1 ? locaService.GetLocalizedText("UI_Popup_Rewards_Material") : locaService.GetLocalizedText("UI_Materials");
            }
            foreach(string car in Cars) {
                rewards += "   " + locaService.GetLocalizedText(car);
            }
            return rewards;
        }
    }

}
