namespace Crashers
{
    using Happy.EffectSystem;
    using System.Collections.Generic;
    using Happy;

    /// <summary>
    /// Provides the class for the ShiftAssistView
    /// </summary>
    public class ShiftAssistView : PowerupView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ShiftAssistView"/> class.
        /// </summary>
        /// <param name="id">The id of the power up.</param>
        /// <param name="audioController">The audio controller.</param>
        public ShiftAssistView(string id, IAudioController audioController) : base(id, audioController)
        {
        }

        /// <summary>
        /// Returns the provided effect location..
        /// </summary>
        /// <returns>The list of effects on location.</returns>
        protected override Dictionary<EffectLocationRig.EffectLocation, List<EffectId>> GetEffectsOnLocations()
        {
            // Empty map: Activate spawns nothing and Deactivate stops nothing. The base gets no
            // flags, so ShiftPowerUp stays false here, unlike TeleportView and TwitchSwitcherView.
            var map = new Dictionary<EffectLocationRig.EffectLocation, List<EffectId>>();

            return map;
        }

        public override void StartSoundEffects(CarView view)
        {
        }
    }
}
