/*
 * State ids inside the hideout menu; None is the default value.
 */
namespace Crashers.GameStates.Menu
{
	public enum HideoutStateId
	{
		None,
		BeforeHideout,
		Overview,
		Garage,
		WeightclassSelection,
		CarDealer,
		Upgrade,
		GenericPopup
	}
}
