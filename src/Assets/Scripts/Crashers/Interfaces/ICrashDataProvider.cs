/*
 * Gives crash balance values by name, by weight class for a car, or for a chosen crash, and
 * resolves a crash name from winner and loser car ids, plus follow-camera data.
 */
namespace Crashers
{
	public interface ICrashDataProvider
	{
		DynamicCrashValues DynamicCrashValues { get; set; }

		BalanceCrashValues GetCrashValuesOfType(string crashName);

		BalanceCrashValues GetCrashValuesOfChosenCrash();

		void ManuallyChooseCrash(string chosenCrashName);

		FollowCameraBalanceData LoadFollowCameraBalanceData();

		BalanceCrashValues[] GetAllCrashValuesOfWeightClass(string carId, CrashBalanceValues data);

		string GetCrashName(string winnerCar, string loserCar, CrashBalanceValues data);
	}
}
