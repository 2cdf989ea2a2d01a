namespace Crashers
{
	public enum PowerupLauncher
	{
		NotSet = -1,
		None = 0,
		LaunchImprovement,
		LaunchPerfectAuto
	}
}
