/*
 * Implements INudge with every method doing nothing, so callers can record telemetry through the
 * interface without any plugin calls or settings being loaded.
 */
using UnityEngine;
using Happy.Feedback_;

namespace Crashers.Telemetry
{
    public class NudgeDummy : INudge
    {
    	private const string LOG_TAG = "NudgeDummy";
    	
		public NudgeDummy()
		{
		}
		
		public void SignIn(string userId)
		{
		}

		public void CancelPurchase()
		{
		}

		public void LogCurrencyPackagePurchase(string itemId, string itemName, double priceInRealCurrency)
		{
		}

		public void LogPurchase(AdFresca.Purchase.Type purchaseType, string itemId, string itemName, double price)
		{

		}

		public void TrackEvent(CustomParamters eventCode)
		{
		}

		public void TrackEvent(CustomParamters eventCode, long value)
		{
		}

		public void TrackEvent(CustomParamters eventCode, bool value)
		{
		}

	}
}
