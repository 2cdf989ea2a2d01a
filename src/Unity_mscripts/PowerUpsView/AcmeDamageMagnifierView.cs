/*
 * Powerup view that places one exhaust effect on both exhaust locations. When sounds start, it
 * runs the base sounds and then plays two one-shot sounds at the car's transform. The base
 * constructor receives three false flags.
 */
using System.Collections.Generic;
using Happy.AudioSystem;
using Happy.EffectSystem;
using UnityEngine;

namespace Crashers
{
    public class AcmeDamageMagnifierView : PowerupView
    {
        public AcmeDamageMagnifierView(string id, IAudioController audioController) : base(id, audioController, false, false, false)
        {
        }

        protected override Dictionary<EffectLocationRig.EffectLocation, List<EffectId>> GetEffectsOnLocations()
        {
            Dictionary<EffectLocationRig.EffectLocation, List<EffectId>> result =
                new Dictionary<EffectLocationRig.EffectLocation, List<EffectId>>();

            List<EffectId> frontArrowTop = new List<EffectId>();
            frontArrowTop.Add(EffectId.CR_FX_Pfx_BoostLoop_Exhaust_Bigger);
            result.Add(EffectLocationRig.EffectLocation.Exhaust1, frontArrowTop);
            // Both locations share the same list instance, so a change to one entry changes the
            // other.
            result.Add(EffectLocationRig.EffectLocation.Exhaust2, frontArrowTop);

            return result;
        }

        public override void StartSoundEffects(CarView view)
        {
            base.StartSoundEffects(view);
			AudioController.Play(AudioItems.PU_AcmeDamageMagnifier, view.transform);
			AudioController.Play(AudioItems.PU_Exhaust_Explosion_1, view.transform);
        }
    }
}
