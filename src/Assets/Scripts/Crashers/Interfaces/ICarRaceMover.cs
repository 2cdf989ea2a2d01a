/*
 * Moves a car one step by the given frame time.
 */
namespace Crashers
{
	public interface ICarRaceMover
	{
		void Move(float deltaTime);
	}
}
