namespace Crashers
{
	/// <summary>
	/// None is 0 and the default; inserting a member renumbers all those after it.
	/// </summary>
	public enum SendDeviceErrorType
	{
		None,
		Unspecified,	// default for a result failure that was not due to any common cases
		VersionOutdated,
		VersionTooHigh,
		SaveGameOutdated,
		SaveGameTooHigh
	}
}
