using System;
using Zenject;
using Happy.Feedback_;
using Foundation;

namespace Crashers.IntegrationTests
{
    public class KickIntegrationTestInstaller : MonoInstaller
    {
        public KickIntegrationTestInstaller()
        {
        }

        public override void InstallBindings()
        {
            // Using zenject rebinding rather than a custom test context, since rebinding is much easier to maintain
            GlobalCompositionRoot.Instance.Container.Rebind<IBalanceDataProvider>().ToSingle<BalanceDataTestProvider>();
            // Binding BalanceDataTestProvider as IDisposable too lets the global container dispose
            // it.
            GlobalCompositionRoot.Instance.Container.Bind<IDisposable>().ToSingle<BalanceDataTestProvider>();
            // ToSingle gives both bindings one shared KickIntegrationTest instance, so Initialize
            // and FixedTick work on the same state.
            Container.Bind<IInitializable>().ToSingle<KickIntegrationTest>();
            Container.Bind<IFixedTickable>().ToSingle<KickIntegrationTest>();
        }

    }
}
