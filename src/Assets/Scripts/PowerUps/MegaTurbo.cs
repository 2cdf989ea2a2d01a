/*
 * Pairs a power-up with a view that runs a looping boost effect at both exhausts, starts a loop
 * sound on the car and plays a long flame burst. The power-up itself only creates MegaTurboView
 * instances.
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
    public class MegaTurbo : PowerUpBase
    {
        public MegaTurbo(PowerUpInfo powerUpInfo, List<PowerUpStatusEffect> powerUpEffects, IHappyMessengerHub messageHub, IAudioController audioController) : base(powerUpInfo, powerUpEffects, messageHub, audioController)
        {}

        public override IPowerupView CreateView()
        {
            return new MegaTurboView(Id, AudioController);
        }
    }
}

namespace Crashers
{
    public class MegaTurboView : PowerupView
    {
        /// <summary>
        /// All three base flags are false, as for HotRodView and ExtraOffenseView.
        /// </summary>
        public MegaTurboView(string id, IAudioController audioController) : base(id, audioController, false, false, false)
        {}

        protected override Dictionary<EffectLocationRig.EffectLocation, List<EffectId>> GetEffectsOnLocations()
        {
            Dictionary<EffectLocationRig.EffectLocation, List<EffectId>> dictionary = new Dictionary<EffectLocationRig.EffectLocation, List<EffectId>>();
            List<EffectId> list = new List<EffectId>();
            list.Add(EffectId.CR_FX_Pfx_BoostLoop_Exhaust_Middle);
            dictionary.Add(EffectLocationRig.EffectLocation.Exhaust1, list);
            // The same list instance serves both exhaust keys.
            dictionary.Add(EffectLocationRig.EffectLocation.Exhaust2, list);
            return dictionary;
        }

        public override void StartSoundEffects(CarView view)
        {
            base.StartSoundEffects(view);
            // Here the loop starts before the one-shot, the reverse of HotRodView's order; both
            // sounds use view.transform.
            StartLoopSound(AudioItems.PU_MegaTurbo_Loop, view.transform);
            AudioController.Play(AudioItems.FlameBurst_Long, view.transform, 1f, 0f, 0f);
        }
    }
}
