/*
 * Connects the in-app purchase flow to Prime31 IAP and Google billing, with purchases sent on to
 * GameSparks. After injection it waits for FetchedIAPDataSuccessMessage, then initialises billing.
 * Once billing is supported it builds the product id lists from the balance data, requests product
 * data, and only then listens for PurchaseIAPItemMessage. Purchased items found in the Google
 * inventory are consumed and submitted, and the outcome is published as a success or failure
 * message.
 */
using UnityEngine;
using System.Collections;
using Prime31;
using GameSparks.Api.Responses;
using GameSparks.Api.Requests;
using Foundation;
using System.Collections.Generic;
using System;
using Happy.Messages;
using Happy.Feedback_;
using Happy.Utils;
using Zenject;

namespace Crashers
{
	public partial class IAPHelper : MonoBehaviour 
	{

		const string LOG_TAG = "IAPHelper";
		const string LOCA_ID = "UI_Shop_GetPurchase";
		
		[SerializeField]
		string AndroidKey;
		

		[Inject]
		IHappyMessengerHub MessageHub;
		
		HappyMessageSubscriptionToken FetchedIAPDataToken;
		HappyMessageSubscriptionToken PurchaseIAPToken;

		[Inject]
		IBalanceDataProvider BalanceDataProvider;

		[Inject]
		PopupSystemUtils PopupUtils;
		
		[Inject]
		UserAccount UserAccount;
		
		string[] IOSProductIdentifiers;
		
		string[] AndroidSkus;

		/// <summary>
		/// Runs after injection, so MessageHub is already set; billing setup is deferred until the
		/// IAP data message arrives.
		/// </summary>
		[PostInject]
		void RegisterEvents()
		{
			FetchedIAPDataToken = MessageHub.Subscribe<FetchedIAPDataSuccessMessage>((msg) => {
				SetupIAP();
			});
		}


		void SetupIAP()
		{
			
			// A missing key is only reported; the method carries on and init receives the empty
			// value.
			if(string.IsNullOrEmpty(AndroidKey))
			{
				Feedback.Exception(LOG_TAG, new Exception("Android Key is not defined!"), gameObject);
			}
			
			Prime31.IAP.init(AndroidKey);
			
			// Enables Google IAB logging
			if(Debug.isDebugBuild)
				GoogleIAB.enableLogging( true );
			
			// Product requests and the purchase subscription are chained to billing support, so
			// none of them run on a device without billing.
			GoogleIABManager.billingSupportedEvent += () => 
			{
				RequestProductDataAndRegisterPurchaseMsg();
			};
			
			
			GoogleIABManager.billingNotSupportedEvent += BillingNotSupported;
			
			GoogleIABManager.queryInventorySucceededEvent += QueryInventorySucceeded;
			
			GoogleIABManager.queryInventoryFailedEvent += QueryInventoryFailed;

		}
		
		
		void QueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
		{
			
			// Only entries in the Purchased state are handled. Each one is consumed locally, and
			// its signature and original JSON are then sent to GameSparks as a durable Google Play
			// purchase.
			foreach(var purchased in purchases)
			{
				if(purchased.purchaseState == GooglePurchase.GooglePurchaseState.Purchased)
				{
					
					GoogleIAB.consumeProduct(purchased.productId);
					
					var request = new GooglePlayBuyGoodsRequest();
					request.SetDurable(true);
					request.SetSignature(purchased.signature);
					request.SetSignedData(purchased.originalJson);
					request.Send(response => {

						// On error the raw error JSON is published as a failure. On success the
						// account is updated before the success message is sent, so listeners see
						// the new state.
						if(response.HasErrors)
						{
							MessageHub.Publish(new PurchaseIAPItemMessage.Failure(this, response.Errors.JSON));
						}
						else
						{

							UpdateUserAccount(response, UserAccount);

							MessageHub.Publish(new PurchaseIAPItemMessage.Success(this, response));
						}
					});
				}
			}
			
		}
		
		void QueryInventoryFailed(string error)
		{
			Debug.Log("Failed Query Inventory " + error);
		}
		
		void BillingNotSupported(string errorMsg)
		{
			Feedback.Warning(LOG_TAG,("Billing not supported! "+errorMsg));
			// Besides the warning, this publishes GotoLastGSMState with no loading screen and
			// marks IAP as not allowed on the account.
			MessageHub.Publish( new GotoLastGSMState(this, LoadingScreenId.None));
			UserAccount.IAP_Allowed = false;
		}
		
		void RequestProductDataAndRegisterPurchaseMsg()
		{

			// Both lists are built the same way from GooglePlayProductId, so iOS and Android
			// request identical identifiers.
			IOSProductIdentifiers = CreateProductIdentifierArray(BalanceDataProvider.AvailableVirtualGoods);

			AndroidSkus = CreateProductIdentifierArray(BalanceDataProvider.AvailableVirtualGoods);

			IAP.requestProductData(IOSProductIdentifiers, AndroidSkus, (products) => BalanceDataProvider.AvailableInAppPurchases = products );
			
			
			// Subscribing here means purchase requests are only acted on after billing is
			// supported and the product lists exist.
			PurchaseIAPToken = MessageHub.Subscribe<PurchaseIAPItemMessage>(PurchaseIAPItem);
			
			GoogleIAB.queryInventory( AndroidSkus );
			
		}

		string[] CreateProductIdentifierArray(List<ListVirtualGoodsResponse._VirtualGood> virtualGoods)
		{
			
			List<string> productIdentifierList = new List<string>();

			foreach(ListVirtualGoodsResponse._VirtualGood good in virtualGoods)
			{
				// Goods without a Google Play id are skipped, e.g. three goods where one has an
				// empty id give a two-entry array.
				if(!string.IsNullOrEmpty(good.GooglePlayProductId))
				{
					productIdentifierList.Add( good.GooglePlayProductId );
				}
			}

			return productIdentifierList.ToArray();
		}

		void PurchaseIAPItem(PurchaseIAPItemMessage msg)
		{

			PopupUtils.ShowLoadingPopup(LOCA_ID);
			
			TaskManager.StartRoutine(Co_PurchaseIAPItem(msg));
			
		}
		
		IEnumerator Co_PurchaseIAPItem(PurchaseIAPItemMessage msg)
		{

			yield return new WaitForSeconds(1.0f);

			string productId = GetProductIdentifier(msg.ItemShortCode);

			// The message's IsConsumable flag chooses between the consumable and non-consumable
			// purchase call; both report to PurchaseCompleteHandler.
			if(msg.IsConsumable)
			{
				IAP.purchaseConsumableProduct(productId, PurchaseCompleteHandler);
			}
			else
			{
				IAP.purchaseNonconsumableProduct(productId, PurchaseCompleteHandler);
			}
			
			
		}
		
		string GetProductIdentifier(string shortCode)
		{
			ListVirtualGoodsResponse._VirtualGood good = BalanceDataProvider.AvailableVirtualGoods.Find(x => x.ShortCode == shortCode);
			string returnValue = good.GooglePlayProductId;

			// An id that is not in the requested SKU list is reported as an exception, but it is
			// still returned and used.
			if(Array.IndexOf(AndroidSkus, returnValue) < 0)
			{
				Feedback.Exception(LOG_TAG, new Exception(string.Format("Requested IAP item with identifier '{0}' is not available!", returnValue)), "VirtualGoodShortCode: " + shortCode);
			}

			return returnValue;
		}
		
		/// <summary>
		/// Each ScriptData key is applied only when present, so an absent key leaves the matching
		/// account field unchanged.
		/// </summary>
		public static void UpdateUserAccount(BuyVirtualGoodResponse response, UserAccount userAccount)
		{
			if (response.ScriptData.ContainsKey("UpdatedPlayerCurrency")) {
				string playerCurrency = response.ScriptData.GetGSData ("UpdatedPlayerCurrency").JSON;
				userAccount.Currency = playerCurrency.ToObject<Currency> ();
			}
			
			if (response.ScriptData.ContainsKey ("OwnedCars")) {
				string cars = response.ScriptData.GetGSData ("OwnedCars").JSON;
				userAccount.OwnedCars = cars.ToObject<Dictionary<string, CarConfigValues>> ();
			}

			if (response.ScriptData.ContainsKey ("Unlocks")) {
				// Enum.Parse throws for any string that is not an UnlockId name; this branch is
				// the only one that calls TriggerChangeMessage.
				List<UnlockId> unlocks = response.ScriptData.GetStringList ("Unlocks").ConvertAll (delegate(string s) {
					return (UnlockId)Enum.Parse (typeof(UnlockId), s);
				});
				userAccount.SetUnlocks (unlocks);
				userAccount.TriggerChangeMessage ();
			}
			
			if (response.ScriptData.ContainsKey ("UpdatedPlayerMaterials")) {
				string materials = response.ScriptData.GetGSData ("UpdatedPlayerMaterials").JSON;
				userAccount.Materials = materials.ToObject<Dictionary<string, MaterialData>> ();
			}
		}
		
		void OnDestroy()
		{
			// Setting each token to null after unsubscribing keeps a later call from unsubscribing
			// it again.
			if(PurchaseIAPToken != null)
			{
				MessageHub.Unsubscribe<PurchaseIAPItemMessage>(PurchaseIAPToken);
				PurchaseIAPToken = null;
			}
			
			if(FetchedIAPDataToken != null)
			{
				MessageHub.Unsubscribe<FetchedIAPDataSuccessMessage>(FetchedIAPDataToken);
				FetchedIAPDataToken = null;
			}
		}
	}
}
