namespace Crashers
{
	/// <summary>
	/// Index of an option button in a two-option popup.
	/// </summary>
	public enum PopupOptions
	{
		Option1,
		Option2
	}
}
