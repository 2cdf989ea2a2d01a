namespace Crashers.Telemetry
{
	/// <summary>
	/// Event indices of the marketing moments set up on the marketing service (AdFresca Load(eventIndex)).
	/// </summary>
	public static class MarketingMoments
	{
		public const int Hideout = 1;
	}
}
