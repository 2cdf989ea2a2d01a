/*
 * Binds UserAccount as a concrete single, then also registers it through
 * JsonUtils.RegisterForZenject.
 */
using Happy.Utils;
using Zenject;

namespace Crashers.Installers.Systems
{
	public class UserAccountInstaller : Installer
	{
		public override void InstallBindings()
		{
			Container.Bind<UserAccount>().ToSingle();
            JsonUtils.RegisterForZenject<UserAccount>(Container);
		}
	}
}
