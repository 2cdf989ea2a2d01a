/*
 * Creates a car AI from a writable car model and a track model.
 */
namespace Crashers
{
	public interface ICarAIFactory
	{
		ICarAI Create(ICarModel_Writeable carModel, TrackModel trackModel);
	}
}
