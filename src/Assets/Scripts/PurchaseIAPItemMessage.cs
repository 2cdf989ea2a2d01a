using System.Collections.Generic;
using GameSparks.Api.Responses;
using Happy.Messages;

namespace Crashers
{
    /// <summary>
    /// Buys an in-app purchase item through the store (IAPHelper); the server then credits it like a virtual good.
    /// </summary>
    public class PurchaseIAPItemMessage : HappyMessageBase
    {
        public string ItemShortCode;
        public bool IsConsumable;

        public PurchaseIAPItemMessage(object sender, string itemShortCode, bool isConsumable) : base(sender)
        {
            ItemShortCode = itemShortCode;
            IsConsumable = isConsumable;
        }

        /// <summary>
        /// What the purchase gave, read from the server's answer as for BuyVirtualGoodMsg.Success.
        /// </summary>
        public class Success : HappyMessageBase
        {
            public BuyVirtualGoodResponse Response;
            public Currency AddedCurrency;
            public List<RewardData> CrateRewards;
            public ShopRewardData PackageContent;

            public Success(object sender, BuyVirtualGoodResponse response) : base(sender)
            {
                var rewards = new BuyVirtualGoodMsg.Success(sender, response);
                Response = response;
                AddedCurrency = rewards.AddedCurrency;
                CrateRewards = rewards.CrateRewards;
                PackageContent = rewards.PackageContent;
            }
        }

        public class Failure : HappyMessageBase
        {
            public string Error;

            public Failure(object sender, string error) : base(sender)
            {
                Error = error;
            }
        }
    }
}
