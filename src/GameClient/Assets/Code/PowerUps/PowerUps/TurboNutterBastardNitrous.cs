/*
 * Nitrous power up that remembers the car id it was created for and passes it to each view it
 * creates.
 */
using Happy.Messages;

namespace Crashers.PowerUps
{
    public class TurboNutterBastardNitrous : PowerUpBase
    {
        private string carId;

        public TurboNutterBastardNitrous(PowerUpInfo powerUpInfo, System.Collections.Generic.List<PowerUpStatusEffect> powerUpEffects, IHappyMessengerHub messageHub, IAudioController audioController, string carId)
            : base(powerUpInfo, powerUpEffects, messageHub, audioController)
        {
            this.carId = carId;
        }

        /// <summary>
        /// Creates the power up view.
        /// </summary>
        /// <returns>
        /// The created view.
        /// </returns>
        public override IPowerupView CreateView()
        {
            // Each call builds a new view, which picks the exhaust effect from this car id.
            return new TurboNutterBastardNitrousView(this.Id, this.AudioController, this.carId);
        }
    }
}
