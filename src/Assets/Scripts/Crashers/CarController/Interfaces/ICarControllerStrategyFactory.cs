/*
 * Builds a car controller strategy for a strategy id and a writable car model.
 */
namespace Crashers
{
	public interface ICarControllerStrategyFactory
	{
		ICarControllerStrategy Create(CarStrategyId strategyId, ICarModel_Writeable carModel);
	}
}
