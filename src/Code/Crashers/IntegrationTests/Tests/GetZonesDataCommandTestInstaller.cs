/*
 * Zenject installer that binds one shared GameSparksIntegrationTestUtil, plus the zones data test
 * as the IInitializable that starts it.
 */
using Zenject;
using Happy.Feedback_;
using Foundation;

namespace Crashers.IntegrationTests
{
    internal class GetZonesDataCommandTestInstaller : MonoInstaller
    {
        public override void InstallBindings()
        {
            Container.Bind<GameSparksIntegrationTestUtil>().ToSingle();
            Container.Bind<IInitializable>().ToSingle<GetZonesDataCommandTest>();
        }
    }
}
