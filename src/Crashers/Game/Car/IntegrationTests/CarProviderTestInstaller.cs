/*
 * Rebinds IBalanceDataProvider on the global container to the test provider, then binds
 * CarProviderTest as this scene's single IInitializable.
 */
using UnityEngine;

using Zenject;

namespace Crashers.IntegrationTests
{
    public class CarProviderTestInstaller : MonoInstaller
    {
        public override void InstallBindings()
        {
            GlobalCompositionRoot.Instance.Container.Rebind<IBalanceDataProvider>()
                .ToSingle<BalanceDataTestProvider>();

            Container.Bind<IInitializable>().ToSingle<CarProviderTest>();
        }
    }
}
