namespace Crashers 
{
	public enum RaceLocationUnlockType
	{
		GamePlayLock,
		VisibilityLock,
	}
}
