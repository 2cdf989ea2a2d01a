/*
 * Creates a race mover bound to one writable car model.
 */
namespace Crashers
{
	public interface ICarRaceMoverFactory
	{
		ICarRaceMover Create(ICarModel_Writeable carModel);
	}
}
