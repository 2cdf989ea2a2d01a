namespace Crashers.Popups
{
	/// <summary>
	/// Ids of predefined popups (entries of the popup dictionary).
	/// </summary>
	public static class PopupId
	{
		public const string AccountMismatch = "AccountMismatch";
	}
}
