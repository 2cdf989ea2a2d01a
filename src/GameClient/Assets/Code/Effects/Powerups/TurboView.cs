namespace Crashers
{
    using Happy.EffectSystem;
    using System.Collections.Generic;
    using Happy;

    /// <summary>
    /// Provides the class for the Turbo power up view.
    /// </summary>
    public class TurboView : PowerupView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TurboView"/> class.
        /// </summary>
        /// <param name="id">The id of the power up.</param>
        /// <param name="audioController">The audio controller.</param>
        public TurboView(string id, IAudioController audioController) : base(id, audioController)
        {
        }

        /// <summary>
        /// Gets the provided effect location.
        /// </summary>
        /// <returns>The list of effects on a location.</returns>
        protected override Dictionary<EffectLocationRig.EffectLocation, List<EffectId>> GetEffectsOnLocations()
        {
            var map = new Dictionary<EffectLocationRig.EffectLocation, List<EffectId>>();

            // The same list on both exhausts: one id to load, two spawns.
            var exhaustOneEffect = new List<EffectId> { EffectId.CR_FX_Pfx_BoostLoop_Exhaust_Small };

            map.Add(EffectLocationRig.EffectLocation.Exhaust1, exhaustOneEffect);

            map.Add(EffectLocationRig.EffectLocation.Exhaust2, exhaustOneEffect);

            return map;
        }

        public override void StartSoundEffects(CarView view)
        {
            base.StartSoundEffects(view);
            // Loop first, then the short flame one-shot at 0.8 volume; only the loop is stopped on
            // Deactivate.
            this.StartLoopSound(AudioItems.PU_Turbo_Loop, view.transform);
            var sound = this.AudioController.Play(AudioItems.Tube_Flames_Short, view.transform);
            sound.SetVolume(0.8f);
        }
    }
}
