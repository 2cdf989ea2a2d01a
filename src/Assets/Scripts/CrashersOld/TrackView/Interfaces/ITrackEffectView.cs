/*
 * Track effect that is updated by frame time and can be reset.
 */
namespace Crashers
{
	public interface ITrackEffectView
	{
		void Update(float deltaTime);

		void Reset();
	}
}
