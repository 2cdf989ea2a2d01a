/*
 * Pairs a power-up with a view that places one effect at the crash point and plays one of two
 * flamethrower sounds chosen at random. The view uses the same base flag setting as GassoView.
 */
using System;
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
    public class Napalm : PowerUpBase
    {
        public Napalm(PowerUpInfo powerUpInfo, List<PowerUpStatusEffect> powerUpEffects, IHappyMessengerHub messageHub, IAudioController audioController) : base(powerUpInfo, powerUpEffects, messageHub, audioController)
        {}

        public override IPowerupView CreateView()
        {
            return new NapalmView(Id, AudioController);
        }
    }
}

namespace Crashers
{
    public class NapalmView : PowerupView
    {
        public NapalmView(string id, IAudioController audioController) : base(id, audioController, true, false, false)
        {}

        protected override Dictionary<EffectLocationRig.EffectLocation, List<EffectId>> GetEffectsOnLocations()
        {
            Dictionary<EffectLocationRig.EffectLocation, List<EffectId>> dictionary = new Dictionary<EffectLocationRig.EffectLocation, List<EffectId>>();
            List<EffectId> list = new List<EffectId>();
            list.Add(EffectId.CR_FX_Pfx_Ped_Napalm);
            dictionary.Add(EffectLocationRig.EffectLocation.CrashPoint, list);
            return dictionary;
        }

        /// <summary>
        /// There is no base call, so only the chosen clip plays, with null where other views pass
        /// the car's transform.
        /// </summary>
        public override void StartSoundEffects(CarView view)
        {
            // Random.value lies in 0 to 1 inclusive, so a value above 0.5 picks the first clip and
            // exactly 0.5 or below picks the second, an even split in practice.
            if ( UnityEngine.Random.value > 0.5f )
            {
                AudioController.Play(AudioItems.PU_Flamethrower_01, null, 1f, 0f, 0f);
            }
            else
            {
                AudioController.Play(AudioItems.PU_Flamethrower_02, null, 1f, 0f, 0f);
            }
        }
    }
}
