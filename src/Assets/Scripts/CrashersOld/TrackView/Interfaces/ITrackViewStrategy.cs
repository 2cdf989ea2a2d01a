/*
 * Track view behaviour for one race state: activate, update, deactivate.
 */
namespace Crashers
{
	public interface ITrackViewStrategy
	{
		RaceStateId Id { get; }

		void Activate();

		void Update(float deltaTime);

		void Deactivate();
	}
}
