/*
 * State ids of the arena menu; None is the default value.
 */
namespace Crashers.GameStates.Menu
{
	public enum ArenaStateId
	{
		None,
		Loading,
		Overview,
		GenericPopup
	}
}
