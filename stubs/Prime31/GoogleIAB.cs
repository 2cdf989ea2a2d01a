// Stand-in for Prime31's Google In-App Billing plugin (Prime31: GoogleIAB, GoogleIABManager, GooglePurchase,
// GoogleSkuInfo): a store on the device that lists the products asked for and answers every purchase unpaid
// (cancelled), unless a test's own call (IAP.StandIn.PayFor) pays for it. The events answer on a later frame.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;

namespace Prime31
{
	public static class GoogleIAB
	{
		public static void enableLogging(bool shouldEnable)
		{
		}

		// Lists the paid purchases not consumed yet, and the products asked for.
		public static void queryInventory(string[] skus)
		{
			GoogleIABManager.Later(store =>
			{
				List<GooglePurchase> purchases = store.owned.Where(p => skus.Contains(p.productId)).ToList();
				List<GoogleSkuInfo> skuInfos = skus.Select(GoogleIABManager.SkuInfo).ToList();
				if (store.queryInventorySucceeded != null)
					store.queryInventorySucceeded(purchases, skuInfos);
			});
		}

		public static void consumeProduct(string sku)
		{
			GoogleIABManager.Instance.owned.RemoveAll(p => p.productId == sku);
		}
	}

	// The plugin's hidden object: it holds the store's state and the listeners of the (static) events, so
	// UnityEngine.StandIn.Player.Reset, which destroys every object, starts it afresh; it answers on a later frame.
	// Every product asked for is on sale at one price; a purchase is paid only if a test said so, and is then owned
	// until consumed.
	public sealed class GoogleIABManager : MonoBehaviour
	{
		const string PRICE = "$0.99";
		const string CURRENCY_CODE = "USD";

		public static event Action billingSupportedEvent
		{
			add { Instance.billingSupported += value; }
			remove { Instance.billingSupported -= value; }
		}

		public static event Action<string> billingNotSupportedEvent
		{
			add { Instance.billingNotSupported += value; }
			remove { Instance.billingNotSupported -= value; }
		}

		public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent
		{
			add { Instance.queryInventorySucceeded += value; }
			remove { Instance.queryInventorySucceeded -= value; }
		}

		public static event Action<string> queryInventoryFailedEvent
		{
			add { Instance.queryInventoryFailed += value; }
			remove { Instance.queryInventoryFailed -= value; }
		}

		static GoogleIABManager instance;

		internal Action billingSupported;
		internal Action<string> billingNotSupported;
		internal Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceeded;
		internal Action<string> queryInventoryFailed;
		internal readonly List<GooglePurchase> owned = new List<GooglePurchase>();
		internal readonly HashSet<string> paying = new HashSet<string>();
		int orders;

		internal static GoogleIABManager Instance
		{
			get { return SdkObject.Get(ref instance, "GoogleIABManager"); }
		}

		internal static void Later(Action<GoogleIABManager> action)
		{
			SdkObject.Later(Instance, action);
		}

		internal static GoogleSkuInfo SkuInfo(string sku)
		{
			return new GoogleSkuInfo(new Dictionary<string, object>
			{
				{ "title", sku }, { "productId", sku }, { "type", "inapp" }, { "price", PRICE }, { "price_currency_code", CURRENCY_CODE }
			});
		}

		internal bool Buy(string sku)
		{
			if (!paying.Remove(sku))
				return false;
			orders++;
			string orderId = "STAND-IN." + orders;
			string token = "stand-in-token-" + orders;
			owned.Add(new GooglePurchase
			{
				productId = sku,
				orderId = orderId,
				purchaseToken = token,
				purchaseState = GooglePurchase.GooglePurchaseState.Purchased,
				originalJson = "{\"orderId\":\"" + orderId + "\",\"productId\":\"" + sku + "\",\"purchaseState\":0,\"purchaseToken\":\"" + token + "\"}",
				signature = "STAND-IN-UNSIGNED"
			});
			return true;
		}
	}

	public class GooglePurchase
	{
		public enum GooglePurchaseState { Purchased, Canceled, Refunded }

		public string productId;
		public string orderId;
		public string purchaseToken;
		public GooglePurchaseState purchaseState;
		public string originalJson;
		public string signature;
	}

	public class GoogleSkuInfo
	{
		public string title;
		public string price;
		public string type;
		public string description;
		public string productId;
		public string priceCurrencyCode;

		public GoogleSkuInfo(Dictionary<string, object> dict)
		{
			title = Read(dict, "title");
			price = Read(dict, "price");
			type = Read(dict, "type");
			description = Read(dict, "description");
			productId = Read(dict, "productId");
			priceCurrencyCode = Read(dict, "price_currency_code");
		}

		static string Read(Dictionary<string, object> dict, string key)
		{
			object value;
			return dict.TryGetValue(key, out value) && value != null ? value.ToString() : null;
		}
	}
}
