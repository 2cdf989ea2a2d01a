/*
 * Creates the top-level menu states by id through the Zenject container, so each state's
 * constructor dependencies are injected. Generic popups bypass the switch and are constructed
 * directly with services resolved from the container. Validate reports resolution errors for the
 * EmptyState and HideoutState object graphs as one sequence.
 */
namespace Crashers.GameStates.Menu
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Zenject;

    internal class MenuStateFactory : IGameStateFactory<MenuStateId>
    {
        private DiContainer Container;

        public MenuStateFactory(DiContainer container)
        {
            Container = container;
        }

        public IGameState<MenuStateId>
        Create(MenuStateId stateId)
        {
            switch (stateId)
            {
                case MenuStateId.None:
                    return Container.Instantiate<EmptyState<MenuStateId>>();

                case MenuStateId.Hideout:
                    return Container.Instantiate<HideoutState>();

                case MenuStateId.ZoneMap:
                    return Container.Instantiate<ZoneMapState>();

                case MenuStateId.DarkWeb:
                    return Container.Instantiate<DarkWebState>();

                case MenuStateId.Arena:
                    return Container.Instantiate<ArenaState>();

                case MenuStateId.Shop:
                    return Container.Instantiate<ShopState>();

                // Unknown ids, GenericPopup included, throw NotImplementedException with the id in
                // the message.
                default:
                    throw new NotImplementedException("Unknown MenuState requested: " + stateId);
            }
        }

        public IGameState<MenuStateId>
        CreateGenericPopupState(PopupInfo popupInfo, Action<GenericPopupState<MenuStateId>> onClosePopup, Action<UIPopupBase> onPopupReady, Action onPopupHidden)
        {
            var assetProvider = Container.Resolve<IAssetProvider>();
            var uiSystem = Container.Resolve<IUISystem>();
            return new GenericPopupState<MenuStateId>(assetProvider, uiSystem, MenuStateId.GenericPopup, popupInfo, onClosePopup, onPopupReady, onPopupHidden);
        }

        /// <summary>
        /// Errors from the EmptyState graph come first, followed by those from HideoutState. An
        /// empty sequence means neither graph reported a problem.
        /// </summary>
        public IEnumerable<ZenjectResolveException>
        Validate()
        {
            return Container.ValidateObjectGraph<EmptyState<MenuStateId>>()
                .Concat(Container.ValidateObjectGraph<HideoutState>());
        }
    }
}
