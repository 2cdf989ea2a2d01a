/*
 * Powerup view that places one exhaust effect on both exhaust locations. When sounds start, it
 * runs the base sounds, starts a loop sound through StartLoopSound, and plays a one-shot burst at
 * the car's transform.
 */
using System.Collections.Generic;
using Happy.AudioSystem;
using Happy.EffectSystem;
using UnityEngine;

namespace Crashers
{
    public class AfterBurnerView : PowerupView
    {
        public AfterBurnerView(string id, IAudioController audioController) : base(id, audioController, false, false, false)
        {
        }

        protected override Dictionary<EffectLocationRig.EffectLocation, List<EffectId>> GetEffectsOnLocations()
        {
            Dictionary<EffectLocationRig.EffectLocation, List<EffectId>> result =
                new Dictionary<EffectLocationRig.EffectLocation, List<EffectId>>();

            List<EffectId> frontArrowTop = new List<EffectId>();
            frontArrowTop.Add(EffectId.CR_FX_Pfx_BoostLoop_Exhaust_Big);
            result.Add(EffectLocationRig.EffectLocation.Exhaust1, frontArrowTop);
            // Both locations share the same list instance.
            result.Add(EffectLocationRig.EffectLocation.Exhaust2, frontArrowTop);

            return result;
        }

        public override void StartSoundEffects(CarView view)
        {
            base.StartSoundEffects(view);
			StartLoopSound (AudioItems.PU_Afterburner_Loop, view.transform);
			AudioController.Play(AudioItems.Fire_Burst, view.transform);
        }
    }
}
