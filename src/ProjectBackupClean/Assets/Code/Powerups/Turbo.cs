namespace Crashers.PowerUps
{
    using Happy.Messages;

    /// <summary>
    /// Represents the Turbo power up.
    /// </summary>
    public class Turbo : PowerUpBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Turbo"/> class.
        /// </summary>
        /// <param name="powerUpInfo">The power up information.</param>
        /// <param name="powerUpEffects">The power up effects.</param>
        /// <param name="messageHub">The message hub.</param>
        /// <param name="audioController">The audio controller.</param>
        public Turbo(PowerUpInfo powerUpInfo, System.Collections.Generic.List<PowerUpStatusEffect> powerUpEffects, IHappyMessengerHub messageHub, IAudioController audioController)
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
            // New view per call: small boost effect on both exhausts plus a looping sound, stopped
            // when its last reference is deactivated.
            return new TurboView(this.Id, this.AudioController);
        }
    }
}
