/*
 * Holds two installers: TelemetryInstaller binds INudge to NudgeDummy, and TrackInstaller
 * registers the track, controller, model and strategy factories as singles, along with a factory
 * for effect views.
 */
using Crashers.Telemetry;
using UnityEngine;
using Zenject;
using Crashers.TrackSystem;
using Crashers.Installers;
using Crashers.Installers.Systems;

namespace Crashers.Installers.Systems
{
    public class TelemetryInstaller : Installer {

        public override void InstallBindings()
        {
            Container.Bind<INudge>().ToSingle<NudgeDummy>();
        }
    }

    public class TrackInstaller : Installer {

        public override void InstallBindings()
        {
            Container.Bind<Track.Factory>().ToSingle();
            Container.Bind<TrackController.Factory>().ToSingle();
            Container.Bind<TrackControllerStrategyFactory>().ToSingle();
            Container.Bind<TrackViewStrategyFactory>().ToSingle();
            Container.Bind<TrackModel.Factory>().ToSingle();
            // BindIFactory lets consumers inject IFactory<ICarModel, ITrackEffectView> and create
            // one TrackEffectView per car model they pass in.
            Container.BindIFactory<ICarModel, ITrackEffectView>().ToFactory<TrackEffectView>();
        }
    }
}
