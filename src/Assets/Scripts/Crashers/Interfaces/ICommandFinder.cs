namespace Crashers
{
	/// <summary>
	/// Marks the command classes: CommandInstaller finds every implementation by reflection and registers it
	/// with the command dispatcher.
	/// </summary>
	public interface ICommandFinder
	{
	}
}
