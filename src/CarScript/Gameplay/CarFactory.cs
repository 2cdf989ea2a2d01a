/*
 * Chooses the AI for a car. It builds an OpponentCarAI, given the model and track, when the
 * model's AIEnabled is set, and otherwise a PlayerCarAI from container bindings.
 */
using UnityEngine;
using Zenject;
using Foundation;

namespace Crashers
{
    public class CarAIFactory : ICarAIFactory
    {
        [Inject] protected DiContainer Container;

        public virtual ICarAI Create(ICarModel_Writeable carModel, TrackModel trackModel)
        {
            if (carModel.AIEnabled)
            {
                return Container.Instantiate<OpponentCarAI>(carModel, trackModel);
            }

            return Container.Instantiate<PlayerCarAI>();
        }
    }

    /// <summary>
    /// Returns a PlayerCarAI whatever the model's AIEnabled says.
    /// </summary>
    public class CarAITestFactory : CarAIFactory
    {
        public override ICarAI Create(ICarModel_Writeable carModel, TrackModel trackModel)
        {
            return Container.Instantiate<PlayerCarAI>();
        }
    }
}
