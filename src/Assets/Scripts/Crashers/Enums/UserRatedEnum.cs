namespace Crashers
{
	/// <summary>
	/// The player's answer to the rate-me popup; UserAccount.UserHasRatedApp keeps it, 0 while the player never answered for good.
	/// </summary>
	public enum UserRatedEnum
	{
		NONE = 0,
		NO = 1,
		LATER = 2,
		YES = 3
	}
}
