/*
 * Adds, deletes and overwrites crash values, each keyed by crash type name.
 */
namespace Crashers
{
	public interface ICrashDataSaver
	{
		void AddCrashType(string newCrashTypeName);

		void DeleteCrashType(string crashTypeName);

		void SetCrashValues(string crashTypeName, BalanceCrashValues newValues);
	}
}
