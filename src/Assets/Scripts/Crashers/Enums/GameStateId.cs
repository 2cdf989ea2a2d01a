/*
 * Top-level game state ids; Initializing is the default value.
 */
namespace Crashers.GameStates
{
	public enum GameStateId
	{
		Initializing,
		TapToStart,
		Menu,
		Race,
		RestartGame,
		LoadOtherAccount,
		ZoneMapCarSelectPopup,
		DevUIPopup,
		GenericPopup
	}
}
