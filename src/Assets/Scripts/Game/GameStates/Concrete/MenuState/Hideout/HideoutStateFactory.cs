/*
 * Maps each hideout state id to a new state object created through the Zenject container, which
 * supplies constructor dependencies. Generic popups are built separately by
 * CreateGenericPopupState, which resolves the asset provider and UI system itself and passes the
 * GenericPopup id.
 */
namespace Crashers.GameStates.Menu
{
    using System;
    using Zenject;

    internal class HideoutStateFactory : IGameStateFactory<HideoutStateId>
    {
        private DiContainer Container;

        public HideoutStateFactory(DiContainer container)
        {
            Container = container;
        }

        public IGameState<HideoutStateId>
        Create(HideoutStateId stateId)
        {
            switch (stateId)
            {
                case HideoutStateId.None:
                    return Container.Instantiate<EmptyState<HideoutStateId>>();

                case HideoutStateId.Overview:
                    return Container.Instantiate<HideoutOverviewState>();

                case HideoutStateId.Garage:
                    return Container.Instantiate<HideoutGarageState>();

                case HideoutStateId.WeightclassSelection:
                    return Container.Instantiate<HideoutWeightclassSelectionState>();

                case HideoutStateId.CarDealer:
                    return Container.Instantiate<HideoutCarDealerState>();

                case HideoutStateId.Upgrade:
                    return Container.Instantiate<HideoutUpgradeState>();

                // Any id without a case, GenericPopup included, throws NotImplementedException
                // naming the id.
                default:
                    throw new NotImplementedException("Unknown HideoutState requested: " + stateId);
            }
        }

        public IGameState<HideoutStateId>
        CreateGenericPopupState(PopupInfo popupInfo, Action<GenericPopupState<HideoutStateId>> onClosePopup, Action<UIPopupBase> onPopupReady, Action onPopupHidden)
        {
            var assetProvider = Container.Resolve<IAssetProvider>();
            var uiSystem = Container.Resolve<IUISystem>();
            return new GenericPopupState<HideoutStateId>(assetProvider, uiSystem, HideoutStateId.GenericPopup, popupInfo, onClosePopup, onPopupReady, onPopupHidden);
        }
    }
}
