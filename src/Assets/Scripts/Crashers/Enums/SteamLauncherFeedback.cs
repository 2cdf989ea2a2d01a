/*
 * Launcher feedback grades; None is zero, then VeryBad through Perfect, then TooHigh.
 */
namespace Crashers 
{
	public enum SteamLauncherFeedback
	{
		None,
		VeryBad,
		Bad,
		Good,
		Perfect,
		TooHigh
	}
}
