/*
 * Launcher timing grades, also exposed as a car model's OverdriveEfficiency.
 */
namespace Crashers 
{
	public enum SteamLauncherTiming
	{
		None,
		Perfect,
		Good,
		Missed
	}
}
