// Stand-in for Prime31's combined IAP plugin (Prime31: IAP, IAPProduct), over the GoogleIAB stand-in beside it:
// billing is supported, products can be listed, and a purchase answers unpaid (cancelled) unless a test's own call
// (IAP.StandIn.PayFor) pays for it. No purchase is ever checked or granted here: the game's server does that.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Prime31
{
	public static class IAP
	{
		public static void init(string androidPublicKey)
		{
			GoogleIABManager.Later(store =>
			{
				if (store.billingSupported != null)
					store.billingSupported();
			});
		}

		public static void requestProductData(string[] iosProductIdentifiers, string[] androidSkus, Action<List<IAPProduct>> completionHandler)
		{
			GoogleIABManager.Later(store => completionHandler(androidSkus.Select(sku => new IAPProduct(GoogleIABManager.SkuInfo(sku))).ToList()));
		}

		public static void purchaseConsumableProduct(string productId, Action<bool, string> completionHandler)
		{
			Purchase(productId, completionHandler);
		}

		public static void purchaseNonconsumableProduct(string productId, Action<bool, string> completionHandler)
		{
			Purchase(productId, completionHandler);
		}

		static void Purchase(string productId, Action<bool, string> completionHandler)
		{
			GoogleIABManager.Later(store =>
			{
				if (store.Buy(productId))
					completionHandler(true, null);
				else
					completionHandler(false, "User cancelled the purchase");
			});
		}

		// The test hook of this stand-in. Default (and again after UnityEngine.StandIn.Player.Reset): every purchase
		// is cancelled, nothing is owned.
		public static class StandIn
		{
			// The next purchase of this product is paid: it succeeds and the store then lists it as purchased
			// (signature "STAND-IN-UNSIGNED") until the game consumes it.
			public static void PayFor(string productId)
			{
				GoogleIABManager.Instance.paying.Add(productId);
			}
		}
	}

	public class IAPProduct
	{
		public string productId;
		public string title;
		public string price;
		public string description;
		public string currencyCode;

		public IAPProduct(GoogleSkuInfo info)
		{
			productId = info.productId;
			title = info.title;
			price = info.price;
			description = info.description;
			currencyCode = info.priceCurrencyCode;
		}
	}
}
