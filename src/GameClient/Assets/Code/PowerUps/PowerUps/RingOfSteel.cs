using Happy.Messages;

namespace Crashers.PowerUps
{
    public class RingOfSteel : PowerUpBase
    {
        private IAssetProvider AssetProvider;
        /// <summary>
        /// Initializes a new instance of the <see cref="RingOfSteel"/> class.
        /// </summary>
        /// <param name="powerUpInfo">The power up information.</param>
        /// <param name="powerUpEffects">The power up effects.</param>
        /// <param name="messageHub">The message hub.</param>
        /// <param name="audioController"></param>
        public RingOfSteel(PowerUpInfo powerUpInfo, System.Collections.Generic.List<PowerUpStatusEffect> powerUpEffects, IHappyMessengerHub messageHub, IAudioController audioController, IAssetProvider assetProvider)
            : base(powerUpInfo, powerUpEffects, messageHub, audioController)
        {
            // Kept only for CreateView; the view starts loading its asset in its constructor, so
            // this must be non-null by then.
            this.AssetProvider = assetProvider;
        }

        /// <summary>
        /// Creates the power up view.
        /// </summary>
        /// <returns>
        /// The created view.
        /// </returns>
		public override IPowerupView CreateView()
        {
            return new RingOfSteelView(this.Id, this.AudioController, this.AssetProvider);
        }
    }
}
