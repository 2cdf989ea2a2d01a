/*
 * Forwards telemetry to the AdFresca plugin. The constructor subscribes to the root state
 * machine's state changes, showing a marketing message when the Hideout state reaches
 * BeforeHideout. It also subscribes to successful nudge reward claims so each one can be finished
 * with the plugin. Initialize loads NudgeSettings from Resources and initializes the plugin with
 * the Android API key, turning on test mode in debug builds. The remaining methods pass sign-in,
 * purchases and custom parameters through to the plugin.
 */
using UnityEngine;
using Happy.Feedback_;
using Happy.Messages;
using GameSparks.Api.Messages;
using System;
using Zenject;
using Crashers.GameStates;
using Crashers.GameStates.Menu;

namespace Crashers.Telemetry
{
	public class Nudge : IInitializable, INudge
	{
		private const string LOG_TAG = "Nudge";
		
		private NudgeSettings NudgeSettings;
		private IHappyMessengerHub MessageHub;
		
		private HappyMessageSubscriptionToken ClaimRewardSuccessToken;

		public Nudge(ITimeProvider timeProvider, IHappyMessengerHub messageHub, IGameStateMachine<GameStateId> gsm)
		{
			this.MessageHub = messageHub;

			(gsm as RootGameStateMachine<RootStateId>).OnStateChanged -= CheckForMarketingMoments;
			(gsm as RootGameStateMachine<RootStateId>).OnStateChanged += CheckForMarketingMoments;

			if(ClaimRewardSuccessToken != null)
			{
				this.MessageHub.Unsubscribe<ClaimNudgeRewardMsg.Success>(ClaimRewardSuccessToken);
				ClaimRewardSuccessToken = null;
			}
			ClaimRewardSuccessToken = MessageHub.Subscribe<ClaimNudgeRewardMsg.Success>(HandleClaimNudgeRewardSuccess);
		}

		private string ApiKey {
			get {
				// Resources.Load returns null when no NudgeSettings asset exists, which makes this
				// throw. The key is read only in Initialize, after loading.
				if(NudgeSettings == null)
				{
					throw new Exception("Please setup Nudge settings!");
				}
				
				return NudgeSettings.AndroidAPIKey;
			}
		}

		private void CheckForMarketingMoments(object newState)
		{
			// Every state change of the root machine arrives here, including sub-state enum
			// values. Only HideoutStateId.BeforeHideout triggers a message, which is loaded and
			// then shown.
			if(newState is HideoutStateId)
			{
				if((HideoutStateId)newState == HideoutStateId.BeforeHideout)
				{
					Debug.Log("Show message for marketing moment: " + MarketingMoments.Hideout);
					AdFresca.Plugin.Instance.Load(MarketingMoments.Hideout);
					AdFresca.Plugin.Instance.Show();
				}
			}
		}

		private void HandleClaimNudgeRewardSuccess(ClaimNudgeRewardMsg.Success msg)
		{
			// Passes the reward claim token from the success message back to the plugin to
			// complete the claim.
			AdFresca.Plugin.Instance.FinishRewardClaim(msg.RewardClaimToken);
		}
		
		public void Initialize()
		{
			Feedback.Log(LOG_TAG, "Starting telemtry service...");
			NudgeSettings = Resources.Load<NudgeSettings>("NudgeSettings");
			
			AdFresca.Plugin instance = AdFresca.Plugin.Instance;
			instance.Init(ApiKey);
			// Test mode is turned on only in debug builds, after Init has received the key.
			if (UnityEngine.Debug.isDebugBuild) {
				instance.SetTestMode(true);
			}
		}
		
		public void SignIn(string userId)
		{
			AdFresca.Plugin.Instance.SignInAsGuest(userId);
			// The user is signed in as a guest before the session starts.
			AdFresca.Plugin.Instance.StartSession();
		}	

		private void DefineCustomParameters()
		{
			// Resets the six mission, grind and special win and loss counters to zero. Each enum
			// name is used as the parameter key.
			AdFresca.Plugin.Instance.SetCustomParameter(CustomParamters.mission_won.ToString(), 0L);
			AdFresca.Plugin.Instance.SetCustomParameter(CustomParamters.mission_lost.ToString(), 0L);
			AdFresca.Plugin.Instance.SetCustomParameter(CustomParamters.grind_won.ToString(), 0L);
			AdFresca.Plugin.Instance.SetCustomParameter(CustomParamters.grind_lost.ToString(), 0L);
			AdFresca.Plugin.Instance.SetCustomParameter(CustomParamters.special_won.ToString(), 0L);
			AdFresca.Plugin.Instance.SetCustomParameter(CustomParamters.special_lost.ToString(), 0L);
		}

		public void LogPurchase(AdFresca.Purchase.Type purchaseType, string itemId, string itemName, double price)
		{
			AdFresca.PurchaseBuilder builder = new AdFresca.PurchaseBuilder(purchaseType);
			// In-game purchases are tagged with the INGAME currency code, whereas
			// LogCurrencyPackagePurchase logs ACTUAL_ITEM purchases priced in USD.
			AdFresca.Purchase purchase = (AdFresca.Purchase) builder.WithItemId(itemId).WithItemName(itemName).WithPrice(price).WithCurrencyCode("INGAME");
			AdFresca.Plugin.Instance.LogPurchase(purchase);
		}

		public void LogCurrencyPackagePurchase(string itemId, string itemName, double priceInRealCurrency)
		{
			AdFresca.PurchaseBuilder builder = new AdFresca.PurchaseBuilder(AdFresca.Purchase.Type.ACTUAL_ITEM);
			AdFresca.Purchase purchase = (AdFresca.Purchase) builder.WithItemId(itemId).WithItemName(itemName).WithPrice(priceInRealCurrency).WithCurrencyCode("USD");
			AdFresca.Plugin.Instance.LogPurchase(purchase);
		}

		public void CancelPurchase()
		{
			AdFresca.Plugin.Instance.CancelPromotionPurchase();
		}

		public void TrackEvent(CustomParamters eventCode)
		{
			// With no value the parameter is incremented, while the overloads below overwrite it
			// with the given bool or long.
			AdFresca.Plugin.Instance.IncrCustomParameter(eventCode.ToString());
		}

		public void TrackEvent(CustomParamters eventCode, bool value)
		{
			AdFresca.Plugin.Instance.SetCustomParameter(eventCode.ToString(), value);
		}

		public void TrackEvent(CustomParamters eventCode, long value)
		{
			AdFresca.Plugin.Instance.SetCustomParameter(eventCode.ToString(), value);
		}
	}
}
