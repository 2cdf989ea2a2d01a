/*
 * Builds root-level states through the Zenject container: None gives an empty state, Root gives
 * RootGameState, and any other id throws. Popup states are constructed directly, using services
 * resolved from the container on each call.
 */
using System;
using Zenject;

namespace Crashers.GameStates
{
    public class RootStateFactory : IGameStateFactory<RootStateId>
    {
        protected DiContainer Container;

        public RootStateFactory(DiContainer container)
        {
            Container = container;
        }

        public IGameState<RootStateId> Create(RootStateId stateId)
        {
            switch (stateId)
            {
                case RootStateId.None:
                    return Container.Instantiate<EmptyState<RootStateId>>();
                case RootStateId.Root:
                    return Container.Instantiate<RootGameState>();
                default:
                    throw new NotImplementedException("Unknown RootState requested: " + stateId);
            }
        }

        /// <summary>
        /// The popup id is fixed to RootStateId.GenericPopup, and the callbacks are passed through
        /// unchanged.
        /// </summary>
        public IGameState<RootStateId> CreateGenericPopupState(PopupInfo popupInfo,  Action<GenericPopupState<RootStateId>> onClosePopup, Action<UIPopupBase> onPopupReady, Action onPopupHidden)
        {
            IAssetProvider assetProvider = Container.Resolve<IAssetProvider>();
            IUISystem uiSystem = Container.Resolve<IUISystem>();
            return new GenericPopupState<RootStateId>(assetProvider, uiSystem, RootStateId.GenericPopup, popupInfo, onClosePopup, onPopupReady, onPopupHidden);
        }
    }
}
