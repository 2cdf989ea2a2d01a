/*
 * Builds nested race states through the Zenject container and passes the track controller and
 * model as extra constructor arguments. Setup must run first, which RaceState does in Co_Enter;
 * otherwise those arguments are null. Validate checks that the container can build the states, and
 * popup states are constructed directly from resolved services.
 */
using System;
using System.Linq;
using Zenject;

namespace Crashers.GameStates.Race
{
    public class RaceStateFactory : IValidatable, IRaceStateFactory, IGameStateFactory<RaceStateId>
    {
        private DiContainer Container;
        private TrackController TrackController;
        private TrackModel TrackModel;

        public RaceStateFactory(DiContainer container)
        {
            Container = container;
        }

        /// <summary>
        /// Stores the track pair used by every later Create call. Calling it again affects only
        /// states created afterwards.
        /// </summary>
        public void Setup(TrackController trackController, TrackModel trackModel)
        {
            TrackController = trackController;
            TrackModel = trackModel;
        }

        /// <summary>
        /// Each id maps to one state type with its own extra arguments. For example, CountDown gets
        /// both the controller and the model, while Result gets none. Any other id, GenericPopup
        /// included, throws NotImplementedException.
        /// </summary>
        public IGameState<RaceStateId> Create(RaceStateId stateId)
        {
            switch (stateId)
            {
                case RaceStateId.None:
                    return Container.Instantiate<EmptyState<RaceStateId>>();
                case RaceStateId.CarPorn:
                    return Container.Instantiate<CarPornState>(new object[] { TrackController });
                case RaceStateId.CountDown:
                    return Container.Instantiate<CountDownState>(new object[] { TrackController, TrackModel });
                case RaceStateId.Drive:
                    return Container.Instantiate<DrivingState>(new object[] { TrackController });
                case RaceStateId.Crash:
                    return Container.Instantiate<CrashState>(new object[] { TrackController });
                case RaceStateId.Result:
                    return Container.Instantiate<ResultState>();
                default:
                    throw new NotImplementedException("Unknown RaceState requested: " + stateId);
            }
        }

        /// <summary>
        /// Joins the validation errors of each state graph, with TrackController marked as supplied
        /// by the caller at creation.
        /// </summary>
        public System.Collections.Generic.IEnumerable<ZenjectResolveException> Validate()
        {
            return 
            Container.ValidateObjectGraph<EmptyState<RaceStateId>>() 
                .Concat(Container.ValidateObjectGraph<CarPornState>   (typeof(TrackController)))
                .Concat(Container.ValidateObjectGraph<CountDownState> (typeof(TrackController)))
                .Concat(Container.ValidateObjectGraph<DrivingState>   (typeof(TrackController)))
                .Concat(Container.ValidateObjectGraph<CrashState>     (typeof(TrackController)));
        }

        /// <summary>
        /// Resolves the asset provider and UI system on each call and fixes the popup's id to
        /// RaceStateId.GenericPopup.
        /// </summary>
        public IGameState<RaceStateId> CreateGenericPopupState(PopupInfo popupInfo, Action<GenericPopupState<RaceStateId>> onClosePopup, Action<UIPopupBase> onPopupReady, Action onPopupHidden)
        {
            IAssetProvider assetProvider = Container.Resolve<IAssetProvider>();
            IUISystem uiSystem = Container.Resolve<IUISystem>();
            return new GenericPopupState<RaceStateId>(assetProvider, uiSystem, RaceStateId.GenericPopup, popupInfo, onClosePopup, onPopupReady, onPopupHidden);
        }
    }
}
