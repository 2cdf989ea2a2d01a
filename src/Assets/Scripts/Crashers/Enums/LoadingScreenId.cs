/*
 * Identifies a loading screen for ILoadingScreenFactory; None has value zero.
 */
namespace Crashers
{
	public enum LoadingScreenId
	{
		None,
		Default,
		Versus
	}
}
