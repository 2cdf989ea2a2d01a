/*
 * Grades an interactable hit; None is the default value zero.
 */
namespace Crashers
{
	public enum InteractableHitTiming
	{
		None,
		Good,
		Perfect,
		Missed,
	}
}
