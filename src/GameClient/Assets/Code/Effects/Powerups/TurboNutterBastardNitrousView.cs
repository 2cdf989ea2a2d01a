namespace Crashers
{
    using Happy.EffectSystem;
    using System.Collections.Generic;
    using Happy;

    /// <summary>
    /// Provides the class for the TurboNutterBastardNitrousView.
    /// </summary>
    public class TurboNutterBastardNitrousView : PowerupView
    {
        /// <summary>
        /// Fixed at construction and read only when the effect map is first built.
        /// </summary>
        private string carId;

        /// <summary>
        /// Initializes a new instance of the <see cref="TurboNutterBastardNitrousView"/> class.
        /// </summary>
        /// <param name="id">The id of the power up.</param>
        /// <param name="audioController">The audio controller.</param>
        public TurboNutterBastardNitrousView(string id, IAudioController audioController, string carId) : base(id, audioController)
        {
            this.carId = carId;
        }

        /// <summary>
        /// Gets the provided effect location.
        /// </summary>
        /// <returns>The list of effects on a location.</returns>
        protected override Dictionary<EffectLocationRig.EffectLocation, List<EffectId>> GetEffectsOnLocations()
        {
            var map = new Dictionary<EffectLocationRig.EffectLocation, List<EffectId>>();

            var effects = new List<EffectId>();
            // Exact, case-sensitive match; any other id, including null, gets the bigger exhaust
            // effect.
            if ("VolksWerker".Equals(this.carId))
            {
                effects.Add(EffectId.CR_FX_Pfx_BoostLoop_Exhaust_VWerker);
            }
            else
            {
                effects.Add(EffectId.CR_FX_Pfx_BoostLoop_Exhaust_Bigger);
            }

            // Both exhausts share one list, so the effect loads once but spawns at each exhaust.
            map.Add(EffectLocationRig.EffectLocation.Exhaust1, effects);
            map.Add(EffectLocationRig.EffectLocation.Exhaust2, effects);

            return map;
        }

        public override void StartSoundEffects(CarView view)
        {
            base.StartSoundEffects(view);
            // One-shot flames plus a loop, both attached to the car transform; only the loop is
            // stopped when the last reference is deactivated.
            this.AudioController.Play(AudioItems.Tube_Flames_Long, view.transform);
            this.StartLoopSound(AudioItems.PU_TurboNBN_Loop, view.transform);
        }

    }
}
