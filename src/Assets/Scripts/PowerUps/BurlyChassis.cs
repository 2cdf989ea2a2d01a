/*
 * Pairs a power-up with a view that places one effect at the car's center and plays no sound of
 * its own. BurlyChassis only carries the base data, and it hands out a BurlyChassisView whenever
 * CreateView is called.
 */
using UnityEngine;
using Foundation;
using Happy.Messages;
using Crashers;
using System.Collections.Generic;
using Crashers.Messages;
using Happy;
using Happy.EffectSystem;

namespace Crashers.PowerUps
{
    public class BurlyChassis : PowerUpBase
    {
        public BurlyChassis(PowerUpInfo powerUpInfo, List<PowerUpStatusEffect> powerUpEffects, IHappyMessengerHub messageHub, IAudioController audioController) : base(powerUpInfo, powerUpEffects, messageHub, audioController)
        {}

        public override IPowerupView CreateView()
        {
            // Each call returns a new view, and the power-up keeps no reference to it.
            return new BurlyChassisView(Id, AudioController);
        }
    }
}

namespace Crashers
{
    public class BurlyChassisView : PowerupView
    {
        public BurlyChassisView(string id, IAudioController audioController) : base(id, audioController, false, false, false)
        {
        }

        protected override Dictionary<EffectLocationRig.EffectLocation, List<EffectId>> GetEffectsOnLocations()
        {
            Dictionary<EffectLocationRig.EffectLocation, List<EffectId>> dictionary = new Dictionary<EffectLocationRig.EffectLocation, List<EffectId>>();
            List<EffectId> list = new List<EffectId>();
            list.Add(EffectId.CR_FX_Pfx_Ped_BurlyChassis);
            dictionary.Add(EffectLocationRig.EffectLocation.Center, list);
            return dictionary;
        }

        /// <summary>
        /// Empty override, so the base StartSoundEffects does not run and this power-up makes no
        /// sound.
        /// </summary>
        public override void StartSoundEffects(CarView view)
        {
        }
    }
}
