/*
 * Registers SystemLoader as a single IInitializable for this context's initialization.
 */
using Zenject;

namespace Crashers.Installers
{
    using UnityEngine;

    public class MainInstaller : MonoInstaller
    {
        public override void InstallBindings()
        {
		    Container.Bind<IInitializable>().ToSingle<SystemLoader>();
        }
    }
}
