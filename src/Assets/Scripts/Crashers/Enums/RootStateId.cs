/*
 * State ids of the root state machine; None is the default.
 */
namespace Crashers.GameStates
{
	public enum RootStateId
	{
		None,
		Root,
		GenericPopup
	}
}
