/*
 * Shows a boss special offer popup on the results screen and, if the player picks the buy button,
 * publishes a purchase request and then reacts to the purchase outcome messages. ShowBossOffer is
 * a coroutine that loops until JobsDone is set. The decline button sets it, as does closing the
 * failure popup or the end of the reward chain after a successful purchase. On success the handler
 * clears the stored offer, builds the reward list, publishes a transaction log message and starts
 * a coroutine that shows reward popups one at a time. WaitForPopupToClose paces that coroutine and
 * is cleared whenever a reward popup closes.
 */
using Foundation;
using GameSparks.Api.Responses;
using Happy.Messages;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Zenject;

namespace Crashers
{
    public class UI_BossOffer : MonoBehaviour
    {
        [Inject]
        private UserAccount UserAccount;
        [Inject]
        private IPopupSystem PopupSystem;
        [Inject]
        private IHappyMessengerHub MessengerHub;
        
        /// <summary>
        /// The tokens are kept so that OnDestroy can unsubscribe the exact handlers that
        /// ConnectTokens registered.
        /// </summary>
        private HappyMessageSubscriptionToken BuyIAPProductSuccessToken;
        private HappyMessageSubscriptionToken BuyIAPProductFailToken;
        public ShopPackDataProvider ShopData;
        
        /// <summary>
        /// ShowBossOffer polls this flag every frame. The decline button, the failure popup's close
        /// callback and the end of Co_WaitBeforeAwardingPlayer all set it to true.
        /// </summary>
        [NonSerialized]
        public bool JobsDone;
        /// <summary>
        /// Co_WaitBeforeAwardingPlayer sets this to true after each reward popup is shown, and
        /// AdvancePopupChain clears it when that popup closes.
        /// </summary>
        [NonSerialized]
        public bool WaitForPopupToClose;

        [SerializeField]
        private UI_Results_Topbar Topbar;

        /// <summary>
        /// Zenject calls this after field injection, so MessengerHub is already set when the
        /// subscriptions are made.
        /// </summary>
        [PostInject]
        public void Init()
        {
            ConnectTokens();
        }

        private void ConnectTokens()
        {
            BuyIAPProductSuccessToken = MessengerHub.Subscribe(new Action<PurchaseIAPItemMessage.Success>(HandleInAppProductSuccess));
            BuyIAPProductFailToken = MessengerHub.Subscribe(new Action<PurchaseIAPItemMessage.Failure>(HandleInAppProductFail));
        }

        /// <summary>
        /// Unsubscribing stops the hub from calling the purchase handlers on a destroyed component.
        /// </summary>
        private void OnDestroy()
        {
            MessengerHub.Unsubscribe<PurchaseIAPItemMessage.Success>(BuyIAPProductSuccessToken);
            MessengerHub.Unsubscribe<PurchaseIAPItemMessage.Failure>(BuyIAPProductFailToken);
        }

        public IEnumerator ShowBossOffer()
        {
            // Resetting the flag keeps an earlier finished offer from ending this wait at once.
            JobsDone = false;
            // Both lambdas capture this local. The buy button sets it, and the close callback
            // reads it, so the purchase is published only after the popup has closed.
            bool _triggerIAP = false;
            PopupInfo info = PopupSystem.GetPredefinedPopupInfo("BossSpecial");
            PopupSystem.ShowPopup<RaceStateId>(info, RaceStateId.Result, (popup) =>
            {
               UIPopupBossSpecial _bossup = popup as UIPopupBossSpecial;
               _bossup.SetupOffer();
                // Buttons[0] declines the offer: it closes the popup and ends the wait. Buttons[1]
                // closes the popup and marks the purchase to be sent.
                _bossup.Buttons[0].onClick.AddListener(() => { _bossup.Close(); JobsDone = true;} );
                _bossup.Buttons[1].onClick.AddListener(() => { _bossup.Close(); _triggerIAP = true; } );
            }, () =>
            {
                if(_triggerIAP)
                {
                    // After this publish JobsDone stays false until the success or failure handler
                    // finishes. If neither message arrives, the loop below keeps waiting.
                    MessengerHub.Publish(new PurchaseIAPItemMessage(this, UserAccount.BossOffer.OfferId, true));                             
                }
            });

            while(!JobsDone)
            {
                yield return new WaitForEndOfFrame();
            }

        }
             
        /// <summary>
        /// A failed purchase shows an OK popup whose message id comes from failMessage.Error. The
        /// popup's close callback sets JobsDone, which ends ShowBossOffer.
        /// </summary>
        private void HandleInAppProductFail(PurchaseIAPItemMessage.Failure failMessage)
        {
            PopupInfo shopPopupInfo  = PopupSystem.GetPredefinedPopupInfo("BuyShopItemUnsuccessful");
            shopPopupInfo.TitleId = "ERROR";
            shopPopupInfo.ExplicitMessageId = failMessage.Error;
            shopPopupInfo.PopupButtonTextIds = new List<string> { "UI_OK" };
            PopupSystem.ShowPopup(shopPopupInfo.Id, (popup) =>
            {
                UIPopupButtonText myPopup = popup as UIPopupButtonText;
                myPopup.Buttons[0].onClick.AddListener(() => { myPopup.Close(); });
            }, () => {JobsDone = true;});
        }

        public void HandleInAppProductSuccess(PurchaseIAPItemMessage.Success successMsg)
        {
            UserAccount.BossOffer = null;

            // Only the first bought item's short code is used. First() throws if BoughtItems is
            // empty.
            string shortCode = successMsg.Response.BoughtItems.First().ShortCode;
            ShopPackData shopPackData = ShopData.GetShopPackDataForShortCode(shortCode); 

            bool triggerChangeMsg = false;
            List<ShopRewardData> shopRewards = ShopData.GetResponseRewardContent(successMsg.AddedCurrency, successMsg.CrateRewards, successMsg.PackageContent, shopPackData, out triggerChangeMsg);
            triggerChangeMsg = true;

            //Call IAP Logger
            string transactionType = "VC";
            string currencyType = "Gold";
            if (shopPackData.BoughtWithRealMoney)
            {
                transactionType = "IAP";
                currencyType = shopPackData.CurrencyCode;
            }

            string category = "Undefined";
            string type = "Undefined";

            // Only the Gold and Featured categories are mapped. Any other category is logged as
            // "Undefined".
            switch(shopPackData.ShopCategory)
            {
                case(ShopCategories.Gold):
                {
                    category = "Currency";
                    type = "Gold";
                    break;
                }
                case(ShopCategories.Featured):
                {
                    category = "Featured";
                    type = "Featured";
                    break;
                }
            }

            string price = shopPackData.CurrencyCost;
            // The regex strips every character except digits, commas and points. For example, "5,-
            // €" becomes "5,", then "5." after the comma swap, then "5" after TrimEnd.
            Regex rgx = new Regex("[^,.0-9]+"); //Leave , and . also.
            price = rgx.Replace(price, string.Empty);

            if(price.Contains(","))
            {
                price = price.Replace(',', '.');
            }

            char[] charsToTrim = {',', '.', ' '};
            price = price.TrimEnd(charsToTrim);

            LogTransactionMsg transactionMsg = new LogTransactionMsg(this);
            transactionMsg.TransactionType = transactionType;
            transactionMsg.Price = price;
            transactionMsg.CurrencyType = currencyType;
            transactionMsg.ItemId = shortCode;
            transactionMsg.ItemCategory = category;
            transactionMsg.ItemType = type;
            transactionMsg.TransactionLocation = "Results";

            // For a bundle, soft and hard currency are logged as separate items, and each appears
            // only when its amount is above zero.
            if (shopPackData.IsBundle)
            {
                if (shopPackData.CurrencyReward.SoftCurrency > 0)
                {
                    TransactionBundleItem transactionItem = new TransactionBundleItem();
                    transactionItem.ItemId = "Credits";
                    transactionItem.ItemAmount = shopPackData.CurrencyReward.SoftCurrency;
                    transactionMsg.TransactionBundleItems.Add(transactionItem);
                }

                if (shopPackData.CurrencyReward.HardCurrency > 0)
                {
                    TransactionBundleItem transactionItem = new TransactionBundleItem();
                    transactionItem.ItemId = "Gold";
                    transactionItem.ItemAmount = shopPackData.CurrencyReward.HardCurrency;
                    transactionMsg.TransactionBundleItems.Add(transactionItem);
                }
            }

            MessengerHub.Publish(transactionMsg);

            // The reward popups appear later, in a coroutine, so this handler returns before any
            // reward is shown.
            Task.StartCoroutineAsTask(Co_WaitBeforeAwardingPlayer(shopRewards, triggerChangeMsg), String.Empty);
        }

        /// <summary>
        /// Rewards are shown strictly one after another. Each popup is opened, the flag is set, and
        /// the flag is polled once a second until the popup's close clears it, followed by one more
        /// second of delay. With an empty list the loop is skipped. TriggerChangeMessage and
        /// JobsDone then run straight away.
        /// </summary>
        IEnumerator Co_WaitBeforeAwardingPlayer(List<ShopRewardData> shopRewards, bool triggerChangeMsg)
        {
            int rewardCounter = 0;
            while (rewardCounter < shopRewards.Count)
            {
                AwardPlayer(shopRewards[rewardCounter], false);
                rewardCounter++;

                // The flag is set after AwardPlayer, and the OnClosePopup handler that
                // AdvancePopupChain registered clears it.
                WaitForPopupToClose = true;
                
                while (WaitForPopupToClose)
                {
                    yield return new WaitForSeconds(1f);
                }
                yield return new WaitForSeconds(1f);
            }
            
            UserAccount.TriggerChangeMessage();
            JobsDone = true;
        }

        /// <summary>
        /// Single rewards open the simple reward popup and Crate rewards open the crate popup.
        /// Multi and any other type throw.
        /// </summary>
        private void AwardPlayer(ShopRewardData reward, bool triggerChangeMsg)
        {
            switch (reward.RewardType)
            {
                case ShopRewardData.ShopRewardType.Single:
                    AwardSingleReward(reward, triggerChangeMsg);
                    break;
                case ShopRewardData.ShopRewardType.Multi:
                    throw new Exception("UI_Shop->AwardPlayer: Unallowed shop reward type: " + reward.RewardType);
                case ShopRewardData.ShopRewardType.Crate:
                    AwardCrate(reward, triggerChangeMsg);
                    break;
                default:
                    throw new Exception("UI_Shop->AwardPlayer: Unhandled shop reward type: " + reward.RewardType);
            }
        }

        private void AwardSingleReward(ShopRewardData shopReward, bool triggerChangeMsg)
        {
            PopupInfo _rewardPopupInfo = PopupSystem.GetPredefinedPopupInfo("SimpleRewardPopup");
            
            PopupSystem.ShowPopup<RaceStateId>(_rewardPopupInfo, RaceStateId.Result, (popup) =>
            {
                SetupSimpleRewardPopup(popup, shopReward, triggerChangeMsg);
            }, () =>
            {
                //OPTIONAL
            });
        }
        
        private void AwardCrate(ShopRewardData shopReward, bool triggerChangeMsg)
        {
            PopupSystem.ShowPopup<RaceStateId>("CrateRewardPopup", RaceStateId.Result, (popup) =>
            {
              SetupCrateRewardPopup(popup, shopReward, triggerChangeMsg);                
            }, () =>
            {
                //OPTIONAL
            });
        }

        /// <summary>
        /// A car reward takes priority, then power-ups, then currency. Only the first car, or the
        /// first power-up key with its amount, is shown.
        /// </summary>
        private void SetupSimpleRewardPopup(UIPopupBase popup, ShopRewardData shopReward, bool triggerChangeMsg)
        {
            UI_Popup_Rewards rewardPopup = popup as UI_Popup_Rewards;

            if (shopReward.Cars != null && shopReward.Cars.Count > 0)
            {
                rewardPopup.SetupForCarReward(shopReward.Cars[0]);
            }
            else if (shopReward.PUps != null && shopReward.PUps.Keys.ToList().Count > 0)
            {
                string pupId = shopReward.PUps.Keys.ToList()[0];
                rewardPopup.SetupForPUpsReward(pupId, shopReward.PUps[pupId]);
            }
            else
            {
                rewardPopup.SetupForCurrencyReward(shopReward.Currency, shopReward.RewardImgId);
            }

            rewardPopup.Buttons[0].onClick.AddListener(() => { rewardPopup.Close(); });
            // A popup can have one or two buttons, and each of them closes it.
            if (rewardPopup.Buttons.Count > 1)
            {
                rewardPopup.Buttons[1].onClick.AddListener(() => { rewardPopup.Close(); });
            }

            // Closing the popup first releases the coroutine's wait and then starts the top bar
            // currency animation.
            rewardPopup.OnClosePopup += AdvancePopupChain;
            rewardPopup.OnClosePopup += () => { ShowCurrencyChange(shopReward.Currency, triggerChangeMsg); };
        }
        
        private void SetupCrateRewardPopup(UIPopupBase popup, ShopRewardData shopReward, bool triggerChangeMsg)
        {
            UIPopup_CrateRewards cratePopup = popup as UIPopup_CrateRewards;
            cratePopup.Setup(shopReward);

            cratePopup.Buttons[0].onClick.AddListener(() => { cratePopup.Close(); });
            if (cratePopup.Buttons.Count > 1)
            {
                cratePopup.Buttons[1].onClick.AddListener(() => { cratePopup.Close(); });
            }

            cratePopup.OnClosePopup += AdvancePopupChain;
            cratePopup.OnClosePopup += () => { ShowCurrencyChange(shopReward.Currency, triggerChangeMsg); };
        }

        private void AdvancePopupChain()
        {
            WaitForPopupToClose = false;
        }

        /// <summary>
        /// A null currency, as when a reward has no currency part, shows no animation. The top bar
        /// gets a new Currency built from the account's current soft and hard amounts, together
        /// with the change.
        /// </summary>
        private void ShowCurrencyChange(Currency currencyChange, bool triggerChangeMsg)
        {
            if (currencyChange == null) return;

            Currency lastCurrency = new Currency(UserAccount.Currency.SoftCurrency, UserAccount.Currency.HardCurrency);
            Topbar.ShowCurrencyChange(lastCurrency, currencyChange, triggerChangeMsg);
        }
    }
}
