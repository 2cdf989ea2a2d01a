/*
 * Pairs a power-up with a view that runs looping boost effects at both exhausts and both rear
 * wheels. The view also layers two one-shot sounds and a loop, all on the car's transform. The
 * power-up itself only creates HotRodView instances.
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
    public class HotRod : PowerUpBase
    {
        public HotRod(PowerUpInfo powerUpInfo, List<PowerUpStatusEffect> powerUpEffects, IHappyMessengerHub messageHub, IAudioController audioController) : base(powerUpInfo, powerUpEffects, messageHub, audioController)
        {}

        public override IPowerupView CreateView()
        {
            return new HotRodView(Id, AudioController);
        }
    }
}

namespace Crashers
{
    public class HotRodView : PowerupView
    {
        public HotRodView(string id, IAudioController audioController) : base(id, audioController, false, false, false)
        {}

        protected override Dictionary<EffectLocationRig.EffectLocation, List<EffectId>> GetEffectsOnLocations()
        {
            Dictionary<EffectLocationRig.EffectLocation, List<EffectId>> dictionary = new Dictionary<EffectLocationRig.EffectLocation, List<EffectId>>();
            List<EffectId> list = new List<EffectId>();
            list.Add(EffectId.CR_FX_Pfx_BoostLoop_Exhaust_Bigger);
            dictionary.Add(EffectLocationRig.EffectLocation.Exhaust1, list);
            dictionary.Add(EffectLocationRig.EffectLocation.Exhaust2, list);
            // A second list is used so that the rear wheels get the wheel effect, while the two
            // exhaust keys keep sharing the first list.
            List<EffectId> list2 = new List<EffectId>();
            list2.Add(EffectId.CR_FX_Pfx_BoostLoop_Wheel);
            dictionary.Add(EffectLocationRig.EffectLocation.WheelBackLeft, list2);
            dictionary.Add(EffectLocationRig.EffectLocation.WheelBackRight, list2);
            return dictionary;
        }

        public override void StartSoundEffects(CarView view)
        {
            base.StartSoundEffects(view);
            AudioController.Play(AudioItems.PowerUp_Hit, view.transform, 1f, 0f, 0f);
            AudioController.Play(AudioItems.PU_Exhaust_Explosion_2, view.transform, 1f, 0f, 0f);
            // The loop goes through StartLoopSound rather than Play, and it is given
            // view.transform, unlike the null passed by the gear-shift views.
            StartLoopSound(AudioItems.PU_HotRod_Loop, view.transform);
        }
    }
}
