/*
 * Provides a track effect view whose methods do nothing, for cases where an ITrackEffectView is
 * required but no effect should run. Its factory does not forward the car model, so the
 * constructor's ICarModel argument comes from whatever the container resolves.
 */
using Zenject;

namespace Crashers
{
    public class DummyTrackEffectView : ITrackEffectView
    {
        public class Factory : IFactory<ICarModel, ITrackEffectView>
        {
            private DiContainer Container;

            public Factory (DiContainer container)
            {
                Container = container;
            }

            public ITrackEffectView Create (ICarModel carModel)
            {
                return Container.Instantiate<DummyTrackEffectView> ();
            }
        }

        public DummyTrackEffectView (ICarModel carModel)
        {
        }

        public void Update (float deltaTime)
        {
        }

        public void Reset ()
        {
        }
    }
}
