/*
 * Named kick and crash points on a car rig; FlipKickPoint is zero.
 */
namespace Crashers
{
	public enum KickRigPosition 
	{
		FlipKickPoint,
		FrontKickPoint,
		FrontCrashPoint,
		BackKickPoint,
		SideKickPointRightFront,
		SideKickPointRightBack,
		SideKickPointLeftFront,
		SideKickPointLeftBack
	}
}
