/*
 * Creates the loading screen for a given LoadingScreenId.
 */
namespace Crashers
{
	public interface ILoadingScreenFactory
	{
		ILoadingScreen Create(LoadingScreenId id);
	}
}
