/*
 * Powerup view that puts one effect at the Front location. When sounds start it plays a single
 * sound, and unlike the other views here it does not call base.StartSoundEffects. The first base
 * flag is true.
 */
using System.Collections.Generic;
using Happy.AudioSystem;

namespace Crashers
{
    using Happy.EffectSystem;

    public class BastardView : PowerupView
    {
        public BastardView(string id, IAudioController audioController) : base(id, audioController, true, false, false)
        {
        }

        protected override Dictionary<EffectLocationRig.EffectLocation, List<EffectId>> GetEffectsOnLocations()
        {
            Dictionary<EffectLocationRig.EffectLocation, List<EffectId>> result =
                new Dictionary<EffectLocationRig.EffectLocation, List<EffectId>>();

            List<EffectId> frontArrowTop = new List<EffectId>();
            frontArrowTop.Add(EffectId.CR_FX_Pfx_Ped_Bastard);
            result.Add(EffectLocationRig.EffectLocation.Front, frontArrowTop);

            return result;
        }

        public override void StartSoundEffects(CarView view)
        {
            AudioController.Play(AudioItems.PU_electrobastard);
        }
    }
}
