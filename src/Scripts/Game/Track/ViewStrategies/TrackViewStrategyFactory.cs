/*
 * Creates a new view strategy for each race state through the Zenject container, which fills the
 * remaining constructor arguments from its bindings. Setup must run first, as TrackView.Setup
 * does, so the model and view passed as extra arguments are set.
 */
using System;
using Zenject;

namespace Crashers
{
    public class TrackViewStrategyFactory : IFactory<RaceStateId, ITrackViewStrategy>
    {
        private DiContainer Container;
        private TrackModel TrackModel;
        private TrackView TrackView;

        public TrackViewStrategyFactory(DiContainer container)
        {
            Container = container;
        }

        public void Setup(TrackModel trackModel, TrackView trackView)
        {
            TrackModel = trackModel;
            TrackView = trackView;
        }

        public ITrackViewStrategy Create(RaceStateId stateId)
        {
            // The crash strategy receives the view instead of the model. None and any unlisted
            // state throw NotImplementedException.
            switch (stateId)
            {
                case RaceStateId.None:
                    throw new NotImplementedException("Can not create strategy of type 'none'");
                case RaceStateId.CarPorn:
                    return Container.Instantiate<TrackViewCarPornStrategy>(new object[] { TrackModel });
                case RaceStateId.CountDown:
                    return Container.Instantiate<TrackViewCountDownStrategy>(new object[] { TrackModel });
                case RaceStateId.Drive:
                    return Container.Instantiate<TrackViewDriveStrategy>(new object[] { TrackModel });
                case RaceStateId.Crash:
                    return Container.Instantiate<TrackViewCrashStrategy>(new object[] { TrackView });
                    default:
                    throw new NotImplementedException("Unknown TrackViewStrategy requested: " + stateId);
            }
        }
    }
}
