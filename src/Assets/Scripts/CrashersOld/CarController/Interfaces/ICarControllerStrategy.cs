/*
 * Car controller behaviour for one strategy id: activate, update, deactivate.
 */
namespace Crashers
{
	public interface ICarControllerStrategy
	{
		CarStrategyId Id { get; }
		
		void Activate();

		void Update(float deltaTime);

		void Deactivate();
	}
}
