/*
 * Binds the interactable subsystem: controller factories are transient, so each resolve builds a
 * new one, while the view, the spawner and the model factory are shared singles.
 */
using Zenject;

namespace Crashers.Installers
{
    public class TrackInteractableInstaller : Installer
    {
        public override void InstallBindings()
        {
            Container.Bind<IInteractableControllerFactory>().ToTransient<InteractableController.Factory>();
            Container.Bind<IInteractableView>().ToSingle<InteractableView>();
            Container.Bind<IInteractableSpawner>().ToSingle<InteractableSpawner>();
            Container.Bind<InteractableModel.Factory>().ToSingle();
        }
    }
}
