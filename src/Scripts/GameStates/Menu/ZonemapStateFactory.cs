/*
 * Maps each ZonemapStateId to a new state object created through the DI container, so each state's
 * constructor parameters come from container bindings. This includes the ZoneMap that ZoneMapState
 * binds. Generic popups are built directly from resolved services instead.
 */
using Zenject;

namespace Crashers.GameStates.Menu
{
	
    internal class ZonemapStateFactory : IGameStateFactory<ZonemapStateId>
    {
        private DiContainer Container;

        public ZonemapStateFactory(DiContainer container)
        {
            Container = container;
        }

        public IGameState<ZonemapStateId> Create(ZonemapStateId stateId)
        {
            switch (stateId)
            {
                case ZonemapStateId.None:
                    // None gets an empty placeholder state, not an exception.
                    return Container.Instantiate<EmptyState<ZonemapStateId>>();

                case ZonemapStateId.Loading:
                    return Container.Instantiate<ZoneMapLoadingState>();

                case ZonemapStateId.ZoneSelect:
                    return Container.Instantiate<ZoneMapZoneSelectState>();

                case ZonemapStateId.CarSelect:
                    return Container.Instantiate<ZoneMapCarSelectState>();

				case ZonemapStateId.Story:
					return Container.Instantiate<ZoneMapStoryState>();

                default:
                    // Any id not listed above, GenericPopup included, lands here; popups are
                    // created through CreateGenericPopupState.
                    throw new System.NotImplementedException("Unknown HideoutState requested: " + stateId.ToString());
            }
        }

        public IGameState<ZonemapStateId> CreateGenericPopupState(PopupInfo popupInfo,
            System.Action<GenericPopupState<ZonemapStateId>> onClosePopup,
            System.Action<UIPopupBase> onPopupReady,
            System.Action onPopupHidden)
        {
			// The services are resolved on each call and passed explicitly, because the popup
			// takes runtime arguments alongside them.
			IAssetProvider assetProvider = Container.Resolve<IAssetProvider>();
			IUISystem uiSystem = Container.Resolve<IUISystem>();

			return new GenericPopupState<ZonemapStateId>(assetProvider,
															uiSystem,
															ZonemapStateId.GenericPopup,
															popupInfo,
															onClosePopup,
															onPopupReady,
															onPopupHidden);
        }
    }
}
