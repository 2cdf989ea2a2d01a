/*
 * A MonoInstaller that adds no bindings to the container.
 */
using Zenject;

namespace Crashers.Installers
{
    public class EmptyInstaller : MonoInstaller
    {
        public override void InstallBindings()
        {
        }
    }
}
