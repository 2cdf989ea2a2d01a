using System.Collections.Generic;
using GameSparks.Api.Responses;
using Happy.Feedback_;
using Happy.Utils;
using Prime31;
using UnityEngine;
using Zenject;

namespace Crashers
{
    /// <summary>
    /// The shop's packs, made from the virtual goods the server lists: a good's property set describes its pack
    /// (category, images, texts, content); the price is the store's price of its product, or its gold cost (currency 2)
    /// when it has no store product. Also turns the server's answer to a purchase into the rewards to show.
    /// </summary>
    public class ShopPackDataProvider : MonoBehaviour
    {
        private const string LOG_TAG = "ShopPackDataProvider";
        private const string GOLD_SYMBOL = "Gold";

        [Inject]
        private IBalanceDataProvider BalanceDataProvider;

        /// <summary>
        /// The virtual goods that are shop packs (those with a property set).
        /// </summary>
        public List<ListVirtualGoodsResponse._VirtualGood> VirtualGoodsFromBalanceData
        {
            get
            {
                if (BalanceDataProvider.AvailableVirtualGoods == null)
                {
                    return new List<ListVirtualGoodsResponse._VirtualGood>();
                }

                return BalanceDataProvider.AvailableVirtualGoods.FindAll(good => good.PropertySet != null);
            }
        }

        public ShopPackData CreateShopPackDataFromVirtualGoodElement(ListVirtualGoodsResponse._VirtualGood virtualGood)
        {
            ShopPackData pack = virtualGood.PropertySet.JSON.ToObject<ShopPackData>();
            pack.VirtualGoodShortCode = virtualGood.ShortCode;
            pack.CurrencyReward = pack.CurrencyReward ?? new Currency();
            pack.Materials = pack.Materials ?? new List<MaterialData>();
            pack.Cars = pack.Cars ?? new List<string>();
            pack.LinkedDiscountedVirtualGoodShortCode = pack.LinkedDiscountedVirtualGoodShortCode ?? string.Empty;

            if (string.IsNullOrEmpty(virtualGood.GooglePlayProductId))
            {
                pack.CostType = ShopPackData.PackCostType.Gold;
                pack.GoldCost = (int)virtualGood.Currency2Cost.GetValueOrDefault();
                pack.CurrencyCost = pack.GoldCost.ToString();
                pack.CurrencySymbol = GOLD_SYMBOL;
            }
            else
            {
                pack.CostType = ShopPackData.PackCostType.RealCurrency;
                pack.CurrencyCost = string.Empty;

                IAPProduct product = BalanceDataProvider.AvailableInAppPurchases != null
                    ? BalanceDataProvider.AvailableInAppPurchases.Find(p => p != null && p.productId == virtualGood.GooglePlayProductId)
                    : null;
                if (product != null)
                {
                    pack.CurrencyCost = product.price;
                    pack.CurrencyCode = product.currencyCode;
                }
                else
                {
                    Feedback.Warning(LOG_TAG, "No store product " + virtualGood.GooglePlayProductId + " for " + virtualGood.ShortCode);
                }
            }

            return pack;
        }

        public ShopPackData GetShopPackDataForShortCode(string shortCode)
        {
            ListVirtualGoodsResponse._VirtualGood virtualGood = VirtualGoodsFromBalanceData.Find(good => good.ShortCode == shortCode);
            if (virtualGood == null)
            {
                Feedback.Warning(LOG_TAG, "No shop pack " + shortCode);
                return null;
            }

            return CreateShopPackDataFromVirtualGoodElement(virtualGood);
        }

        /// <summary>
        /// The rewards of a purchase, in the order they are shown: the crates it opened (each in the crate popup),
        /// the bundle's content (one by one), the currency the pack added. Only a purchase without crates asks the
        /// account to report its change when its reward is collected.
        /// </summary>
        public List<ShopRewardData> GetResponseRewardContent(Currency addedCurrency, List<RewardData> crateRewards, ShopRewardData packageContent,
                                                             ShopPackData packData, out bool triggerChangeMsg)
        {
            var rewards = new List<ShopRewardData>();
            triggerChangeMsg = true;

            if (crateRewards != null)
            {
                foreach (RewardData crate in crateRewards)
                {
                    var crateReward = new ShopRewardData(crate.Currency ?? new Currency(), ShopRewardData.ShopRewardType.Crate, packData.PackImgId);
                    crateReward.PUps = crate.PUps;
                    rewards.Add(crateReward);
                    triggerChangeMsg = false;
                }
            }

            if (packageContent != null)
            {
                rewards.AddRange(packageContent.SplitRewards());
            }

            if (addedCurrency != null && (addedCurrency.SoftCurrency > 0 || addedCurrency.HardCurrency > 0))
            {
                rewards.Add(new ShopRewardData(addedCurrency, ShopRewardData.ShopRewardType.Single));
            }

            return rewards;
        }
    }
}
