/*
 * Registers the gameplay services in the container as single instances: the handler factories, the
 * crash data provider and loader, the car provider, audio, the power-up factory and two further
 * handlers, with the interactable bindings pulled in through a nested installer.
 */
using UnityEngine;
using Zenject;
using Happy.Utils;
using Crashers;
using Crashers.Installers.Systems;

namespace Crashers.Installers.Systems
{
    public class GameplayInstaller : Installer
    {

        public override void InstallBindings()
        {
            Container.Bind<ActionMomentHandler.Factory>().ToSingle();
            Container.Bind<GearShiftHandler.Factory>().ToSingle();
            Container.Bind<SteamLauncherHandler.Factory>().ToSingle();
            Container.Bind<ICrashDataProvider>().ToSingle<CrashDataProvider>();
            Container.Bind<ICrashDataLoader>().ToSingle<CrashDataLoader>();
            Container.Bind<CarProvider>().ToSingle();
            // Runs TrackInteractableInstaller against this same container, so its interactable
            // bindings are available wherever these gameplay bindings are.
            Container.Install<TrackInteractableInstaller>();
            Container.Bind<IAudioController>().ToSingle<AudioController>();
            Container.Bind<Crashers.PowerUps.PowerUpFactory>().ToSingle();
            Container.Bind<IEveryplayHandler>().ToSingle<EveryplayHandler>();
            Container.Bind<FyberHandler>().ToSingle<FyberHandler>();
        }
    }
}
