/*
 * Loading screen lifecycle: load, show, prepare to hide, hide, unload.
 */
using Foundation;

namespace Crashers
{
	public interface ILoadingScreen
	{
		Task Load();

		Task Show();

		Task PrepareHide();

		Task Hide();

		void Unload();
	}
}
