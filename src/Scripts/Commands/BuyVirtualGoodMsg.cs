using System.Collections.Generic;
using GameSparks.Api.Responses;
using GameSparks.Core;
using Happy.Messages;
using Happy.Utils;

namespace Crashers
{
    /// <summary>
    /// Buys a virtual good (a shop pack) with in-game currency (BuyVirtualGoodCommand).
    /// </summary>
    public class BuyVirtualGoodMsg : HappyMessageBase
    {
        /// <summary>
        /// The GameSparks currency the good is paid with (currency 1 is the soft currency).
        /// </summary>
        public enum CurrencyType
        {
            Gold = 2
        }

        public string ItemShortCode;
        public CurrencyType Currency;
        public int Quantity;

        public BuyVirtualGoodMsg(object sender, string itemShortCode, CurrencyType currency, int quantity) : base(sender)
        {
            ItemShortCode = itemShortCode;
            Currency = currency;
            Quantity = quantity;
        }

        /// <summary>
        /// The server's answer to a purchase, with what the pack gave: currency, opened crates and the pack's content
        /// (script data AddedCurrency, CrateRewards and PackageContent, each only if the pack gave it).
        /// </summary>
        public class Success : HappyMessageBase
        {
            public BuyVirtualGoodResponse Response;
            public Currency AddedCurrency;
            public List<RewardData> CrateRewards;
            public ShopRewardData PackageContent;

            public Success(object sender, BuyVirtualGoodResponse response) : base(sender)
            {
                Response = response;
                GSData data = response.ScriptData;
                if (data == null)
                {
                    return;
                }

                if (data.ContainsKey("AddedCurrency"))
                {
                    AddedCurrency = JsonUtils.ToObject<Currency>(data.GetGSData("AddedCurrency").JSON);
                }

                if (data.ContainsKey("CrateRewards"))
                {
                    CrateRewards = data.GetGSDataList("CrateRewards").ConvertAll(crate => JsonUtils.ToObject<RewardData>(crate.JSON));
                }

                if (data.ContainsKey("PackageContent"))
                {
                    PackageContent = JsonUtils.ToObject<ShopRewardData>(data.GetGSData("PackageContent").JSON);
                }
            }
        }

        public class Failure : HappyMessageBase
        {
            public Failure(object sender) : base(sender)
            {
            }
        }
    }
}
