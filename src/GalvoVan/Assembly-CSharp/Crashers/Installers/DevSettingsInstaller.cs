/*
 * Binds IDevSettings to one shared DevSettings instance, resolved wherever IDevSettings is
 * injected.
 */
using Zenject;
using Crashers;

namespace Crashers.Installers
{
    public class DevSettingsInstaller : Installer
    {
        public override void InstallBindings()
        {
            Container.Bind<IDevSettings>().ToSingle<DevSettings>();
        }
    }
}
