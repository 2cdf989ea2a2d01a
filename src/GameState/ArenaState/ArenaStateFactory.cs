/*
 * Creates arena child states by id through the Zenject container. None gives an EmptyState,
 * Loading and Overview give their own states, and GenericPopup is built separately by
 * CreateGenericPopupState with services resolved from the container.
 */
namespace Crashers.GameStates.Menu
{
    using System;
    using Zenject;

    public class ArenaStateFactory : IGameStateFactory<ArenaStateId>
    {
        private DiContainer Container;

        public ArenaStateFactory(DiContainer container)
        {
            Container = container;
        }

        public IGameState<ArenaStateId>
        Create(ArenaStateId stateId)
        {
            switch (stateId)
            {
                case ArenaStateId.None:
                    return Container.Instantiate<EmptyState<ArenaStateId>>();

                case ArenaStateId.Loading:
                    return Container.Instantiate<ArenaLoadingState>();

                case ArenaStateId.Overview:
                    return Container.Instantiate<ArenaOverviewState>();

                // Any other id, GenericPopup included, throws NotImplementedException naming the
                // id.
                default:
                    throw new NotImplementedException("Unknown ArenaState requested: " + stateId);
            }
        }

        public IGameState<ArenaStateId>
        CreateGenericPopupState(PopupInfo popupInfo, Action<GenericPopupState<ArenaStateId>> onClosePopup, Action<UIPopupBase> onPopupReady, Action onPopupHidden)
        {
            var assetProvider = Container.Resolve<IAssetProvider>();
            var uiSystem = Container.Resolve<IUISystem>();
            return new GenericPopupState<ArenaStateId>(assetProvider, uiSystem, ArenaStateId.GenericPopup, popupInfo, onClosePopup, onPopupReady, onPopupHidden);
        }
    }   
}
