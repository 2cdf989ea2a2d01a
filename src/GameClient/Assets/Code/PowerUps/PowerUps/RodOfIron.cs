using Happy.Messages;
namespace Crashers.PowerUps
{
    public class RodOfIron : PowerUpBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RodOfIron"/> class.
        /// </summary>
        /// <param name="powerUpInfo">The power up information.</param>
        /// <param name="powerUpEffects">The power up effects.</param>
        /// <param name="messageHub">The message hub.</param>
        /// <param name="audioController">The audio controller.</param>
        public RodOfIron(PowerUpInfo powerUpInfo, System.Collections.Generic.List<PowerUpStatusEffect> powerUpEffects, IHappyMessengerHub messageHub, IAudioController audioController)
            : base(powerUpInfo, powerUpEffects, messageHub, audioController)
        {
        }

        /// <summary>
        /// Creates the power up view.
        /// </summary>
        /// <returns>
        /// The created view.
        /// </returns>
		public override IPowerupView CreateView()
        {
            // Each call returns a new view, so load and deactivate counts are tracked per view
            // instance, not per power-up.
            return new RodOfIronView(this.Id, this.AudioController);
        }
    }
}
