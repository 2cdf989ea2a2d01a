namespace Crashers
{
    using Happy.EffectSystem;
    using System.Collections.Generic;
    using Happy;

    /// <summary>
    /// Provides the class for the RepulsificatorView.
    /// </summary>
    public class RepulsificatorView : PowerupView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RepulsificatorView"/> class.
        /// </summary>
        /// <param name="id">The id of the power up.</param>
        /// <param name="audioController">The audio controller.</param>
        public RepulsificatorView(string id, IAudioController audioController) : base(id, audioController, true)
        {
        }

        /// <summary>
        /// Gets the provided effect location.
        /// </summary>
        /// <returns>The list of effects on a location.</returns>
        protected override Dictionary<EffectLocationRig.EffectLocation, List<EffectId>> GetEffectsOnLocations()
        {
            var map = new Dictionary<EffectLocationRig.EffectLocation, List<EffectId>>();

            var effects = new List<EffectId>();
            // Five identical entries: Activate spawns and plays the repulse effect five times at
            // CrashPoint, while LoadUsedEffectIds loads it only once.
            for (int i = 0; i < 5; i++)
            { 
                effects.Add(EffectId.CR_FX_Pfx_Ped_Repulse);
            }

            map.Add(EffectLocationRig.EffectLocation.CrashPoint, effects);

            return map;
        }

        public override void StartSoundEffects(CarView view)
        {
            // One-shot sound with no transform; LoopSound stays null, so StopSoundEffects has
            // nothing to stop.
            this.AudioController.Play(AudioItems.PU_Repulse);
        }
    }
}
