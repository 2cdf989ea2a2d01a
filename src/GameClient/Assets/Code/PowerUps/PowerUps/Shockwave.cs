using Happy.Messages;

namespace Crashers.PowerUps
{
    /// <summary>
    /// Does not override CreateView, so its view comes from PowerUpBase.
    /// </summary>
    public class Shockwave : PowerUpBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Shockwave"/> class.
        /// </summary>
        /// <param name="powerUpInfo">The power up information.</param>
        /// <param name="powerUpEffects">The power up effects.</param>
        /// <param name="messageHub">The message hub.</param>
        /// <param name="audioController"></param>
        public Shockwave(PowerUpInfo powerUpInfo, System.Collections.Generic.List<PowerUpStatusEffect> powerUpEffects, IHappyMessengerHub messageHub, IAudioController audioController)
            : base(powerUpInfo, powerUpEffects, messageHub, audioController)
        {
        }
    }

    /// <summary>
    /// Creates TeleportView, which is flagged as a shift power-up.
    /// </summary>
    public class Teleport : PowerUpBase
    {
        public Teleport(PowerUpInfo powerUpInfo, System.Collections.Generic.List<PowerUpStatusEffect> powerUpEffects, IHappyMessengerHub messageHub, IAudioController audioController)
		: base (powerUpInfo, powerUpEffects, messageHub, audioController)
		{
		}

        public override IPowerupView CreateView()
        {
            return new TeleportView(this.Id, this.AudioController);
        }


    }
}
