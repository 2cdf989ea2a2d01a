namespace Crashers.Telemetry
{
	/// <summary>
	/// The marketing service (Nudge on the phone, NudgeDummy elsewhere).
	/// </summary>
	public interface INudge
	{
		void SignIn(string userId);

		void LogPurchase(AdFresca.Purchase.Type purchaseType, string itemId, string itemName, double price);

		void TrackEvent(CustomParamters eventCode);

		void TrackEvent(CustomParamters eventCode, long value);
	}
}
