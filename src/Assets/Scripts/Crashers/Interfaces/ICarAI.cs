/*
 * Car AI lifecycle: set up, update each frame, stop.
 */
namespace Crashers
{
	public interface ICarAI
	{
		void UpdateAI();

		void SetupAI();

		void StopAI();
	}
}
