/*
 * Maps a race state id to a new strategy built by the Zenject container, which resolves the
 * constructor dependencies it knows. The extra arguments passed to Instantiate supply the rest,
 * such as the track model and the player car model.
 */
using System;
using Zenject;

namespace Crashers
{
    public class TrackControllerStrategyFactory : IFactory<ActionMomentHandler, RaceStateId, TrackModel, ITrackControllerStrategy>
    {
        /// <summary>
        /// Filled by field injection, so Create works only after the container has injected this
        /// factory.
        /// </summary>
        [Inject]
        private DiContainer Container;

        public TrackControllerStrategyFactory ()
        {}

        /**
		 * @param RaceStateId
		 * @return TrackControllerStrategy
		 **/
        public ITrackControllerStrategy Create (ActionMomentHandler actionMomentHandler, RaceStateId stateId, TrackModel trackModel)
        {
            // None and any unlisted id throw NotImplementedException instead of returning null.
            switch (stateId)
            {
                case RaceStateId.None:
                    throw new NotImplementedException ("Can not create strategy of type 'none'");

                case RaceStateId.CarPorn:
                    return Container.Instantiate<TrackControllerCarPornStrategy>();

                case RaceStateId.CountDown:
                    return Container.Instantiate<TrackControllerCountDownStrategy>(trackModel, trackModel.PlayerCar.Model);

                case RaceStateId.Drive:
                    return Container.Instantiate<TrackControllerDriveStrategy>(trackModel, trackModel.PlayerCar.Model);

                case RaceStateId.Crash:
                    return Container.Instantiate<TrackControllerCrashStrategy>(trackModel);

                default:
                    throw new NotImplementedException ("Unknown TrackControllerStrategy requested: " + stateId);
            }
        }
    }
}
