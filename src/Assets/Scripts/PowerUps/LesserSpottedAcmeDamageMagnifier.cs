/*
 * Pairs a power-up with a view that fires a middle-sized exhaust burst at both exhausts and plays
 * a damage sound plus a short flame burst on the car. Its layout follows ExtraOffenseView, except
 * that the flame burst volume is left unchanged.
 */
using UnityEngine;
using Happy;
using Happy.EffectSystem;
using Foundation;
using Happy.Messages;
using Crashers;
using Crashers.Messages;
using System.Collections.Generic;

namespace Crashers.PowerUps
{
    public class LesserSpottedAcmeDamageMagnifier : PowerUpBase
    {
        public LesserSpottedAcmeDamageMagnifier(PowerUpInfo powerUpInfo, List<PowerUpStatusEffect> powerUpEffects, IHappyMessengerHub messageHub, IAudioController audioController) : base(powerUpInfo, powerUpEffects, messageHub, audioController)
        { }

        public override IPowerupView CreateView()
        {
            // Each call builds a new view bound to this power-up's Id and audio controller.
            return new LesserSpottedAcmeDamageMagnifierView(Id, AudioController);
        }
    }
}

namespace Crashers
{
    public class LesserSpottedAcmeDamageMagnifierView : PowerupView
    {
        public LesserSpottedAcmeDamageMagnifierView(string id, IAudioController audioController) : base(id, audioController, false, false, false)
        {
        }

        protected override Dictionary<EffectLocationRig.EffectLocation, List<EffectId>> GetEffectsOnLocations()
        {
            Dictionary<EffectLocationRig.EffectLocation, List<EffectId>> dictionary = new Dictionary<EffectLocationRig.EffectLocation, List<EffectId>>();
            List<EffectId> list = new List<EffectId>();
            list.Add(EffectId.CR_FX_Pfx_BoostBurst_Exhaust_Middle);
            dictionary.Add(EffectLocationRig.EffectLocation.Exhaust1, list);
            // Both exhaust keys hold the same list object.
            dictionary.Add(EffectLocationRig.EffectLocation.Exhaust2, list);
            return dictionary;
        }

        public override void StartSoundEffects(CarView view)
        {
            // The base sounds run first, then both one-shots are played on view.transform; their
            // returned audio objects are not kept.
            base.StartSoundEffects(view);
            AudioController.Play(AudioItems.PU_LS_AcmeDamageMagnifier, view.transform, 1f, 0f, 0f);
            AudioController.Play( AudioItems.FlameBurst_Short, view.transform, 1f, 0f, 0f);
        }
    }
}
