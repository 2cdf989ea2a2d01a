/*
 * Creates an interactable controller for one interactable model.
 */
namespace Crashers
{
	public interface IInteractableControllerFactory
	{
		IInteractableController Create(InteractableModel model);
	}
}
