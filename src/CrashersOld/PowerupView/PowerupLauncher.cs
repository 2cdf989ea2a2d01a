/*
 * NoneInUse aliases None at zero, so LaunchImprovement is one and LaunchPerfectAuto is two.
 */
namespace Crashers
{
	public enum PowerupLauncher
	{
		NotSet = -1,
		None = 0,
		NoneInUse = None,
		LaunchImprovement,
		LaunchPerfectAuto
	}
}
