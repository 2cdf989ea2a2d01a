/*
 * Binds CameraManager as the single implementation of ICameraManager.
 */
namespace Crashers.Installers.Systems
{
	using Zenject;

	public class CameraManagerInstaller : Installer
	{
		public override void InstallBindings()
		{
			Container.Bind<ICameraManager>().ToSingle<CameraManager>();
		}
	}
}
