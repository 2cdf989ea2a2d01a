/*
 * Replaces the global container's IBalanceDataProvider binding with BalanceDataTestProvider, and
 * also binds that type as IDisposable, both with ToSingle.
 */
using Happy.Utils;
using UnityEngine;
using Zenject;

namespace Crashers
{
    public class LaneAnimationSceneInstaller : MonoInstaller
    {
        public override void InstallBindings()
        {
            GlobalCompositionRoot.Instance.Container.Rebind<IBalanceDataProvider>().ToSingle<BalanceDataTestProvider>();
            GlobalCompositionRoot.Instance.Container.Bind<System.IDisposable>().ToSingle<BalanceDataTestProvider>();
        }
    }
}
