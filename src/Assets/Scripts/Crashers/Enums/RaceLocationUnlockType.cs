/*
 * LocationNotVisible aliases VisibilityLock; both equal one, so they compare equal.
 */
namespace Crashers 
{
	public enum RaceLocationUnlockType
	{
		GamePlayLock,
		VisibilityLock,
		LocationNotVisible = VisibilityLock,
	}
}
