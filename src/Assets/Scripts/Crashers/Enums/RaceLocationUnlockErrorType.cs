/*
 * Error kinds for unlocking a race location; None, value zero, means no error.
 */
namespace Crashers 
{
	public enum RaceLocationUnlockErrorType
	{
		None,
		CountdownNotFinished,
		CarNotOwned,
		AlreadyChallenged,
		ZoneIsNotVisible,
		ZoneIsLocked
	}
}
