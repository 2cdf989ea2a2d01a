namespace Crashers.Telemetry
{
	/// <summary>
	/// Custom parameters tracked on the marketing service (sent by name). CrashCommand picks the race results
	/// by number: won/lost of main locations 0/1, grind locations 3/4, special locations 9/10.
	/// </summary>
	public enum CustomParamters
	{
		mission_won = 0,
		mission_lost = 1,
		grind_won = 3,
		grind_lost = 4,
		special_won = 9,
		special_lost = 10,
		owned_cars_amount = 11
	}
}
