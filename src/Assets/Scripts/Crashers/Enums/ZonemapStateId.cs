/*
 * State ids of the zone map menu; None is the default value.
 */
namespace Crashers.GameStates.Menu
{
	public enum ZonemapStateId
	{
		None,
		Loading,
		Story,
		ZoneSelect,
		CarSelect,
		GenericPopup
	}
}
