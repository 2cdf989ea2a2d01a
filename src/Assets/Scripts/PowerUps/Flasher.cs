/*
 * Pairs a power-up with a view that shows one effect at the engine location and plays a single
 * sound. The view passes true as the second base flag, the same setting as LaneLungerView.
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
    public class Flasher : PowerUpBase
    {
        public Flasher(PowerUpInfo powerUpInfo, List<PowerUpStatusEffect> powerUpEffects, IHappyMessengerHub messageHub, IAudioController audioController) : base(powerUpInfo, powerUpEffects, messageHub, audioController)
        {}

        public override IPowerupView CreateView()
        {
            // A new view is built on every call.
            return new FlasherView(Id, AudioController);
        }
    }
}

namespace Crashers
{
    public class FlasherView : PowerupView
    {
        public FlasherView(string id, IAudioController audioController) : base(id, audioController, false, true, false)
        {}

        protected override Dictionary<EffectLocationRig.EffectLocation, List<EffectId>> GetEffectsOnLocations()
        {
            Dictionary<EffectLocationRig.EffectLocation, List<EffectId>> dictionary = new Dictionary<EffectLocationRig.EffectLocation, List<EffectId>>();
            List<EffectId> list = new List<EffectId>();
            list.Add(EffectId.CR_FX_Pfx_Ped_Flasher);
            dictionary.Add(EffectLocationRig.EffectLocation.Engine, list);
            return dictionary;
        }

        public override void StartSoundEffects(CarView view)
        {
            // The base StartSoundEffects is not called, and this sound is played with null where
            // other views pass view.transform, so it is not tied to the car's transform.
            AudioController.Play(AudioItems.PU_Flasher, null, 1f, 0f, 0f);
        }
    }
}
