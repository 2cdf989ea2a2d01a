namespace Crashers
{
    using Happy.EffectSystem;
    using System.Collections.Generic;
    using Happy;

    /// <summary>
    /// Provides the class for the RodOfIronView
    /// </summary>
    public class RodOfIronView : PowerupView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RodOfIronView"/> class.
        /// </summary>
        /// <param name="id">The id of the power up.</param>
        /// <param name="audioController">The audio controller.</param>
        public RodOfIronView(string id, IAudioController audioController) : base(id, audioController)
        {
        }

        /// <summary>
        /// Returns the provided effect location..
        /// </summary>
        /// <returns>The list of effects on location.</returns>
        protected override Dictionary<EffectLocationRig.EffectLocation, List<EffectId>> GetEffectsOnLocations()
        {
            var map = new Dictionary<EffectLocationRig.EffectLocation, List<EffectId>>();

            var effects = new List<EffectId>();
            effects.Add(EffectId.CR_FX_Pfx_Ped_RodOfIron);
			// A single rod effect at the Center location; Deactivate stops it by the same id and
			// location.
			map.Add(EffectLocationRig.EffectLocation.Center, effects);

            return map;
        }

        /// <summary>
        /// Empty, so no sound plays and LoopSound stays null; StopSoundEffects then does nothing.
        /// </summary>
        public override void StartSoundEffects(CarView view)
        {
        }
    
    }
}
