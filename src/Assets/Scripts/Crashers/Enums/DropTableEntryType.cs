namespace Crashers
{
	/// <summary>
	/// Kinds of multiplayer drop table entries, named as the entries' Name.
	/// </summary>
	public enum DropTableEntryType
	{
		Coin
	}
}
