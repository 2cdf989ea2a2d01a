/*
 * State ids of the main menu; None is the default value.
 */
namespace Crashers.GameStates.Menu
{
	public enum MenuStateId
	{
		None,
		Hideout,
		ZoneMap,
		DarkWeb,
		Arena,
		Shop,
		GenericPopup
	}
}
