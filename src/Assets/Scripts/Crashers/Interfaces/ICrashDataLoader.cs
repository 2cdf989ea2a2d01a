/*
 * Loads balance crash values for one crash type name.
 */
namespace Crashers
{
	public interface ICrashDataLoader
	{
		BalanceCrashValues LoadCrash(string crashTypeName);
	}
}
