/*
 * Drives a power-up whose animators are placed into the in-game UI instead of at car effect
 * locations. The view's constructor starts a coroutine that loads the FullAuto effect asset and
 * instantiates it twice, taking child 0's animator from the first copy and child 1's animator from
 * the second. Activate parents the first animator under the gear shift button, and EnableEffectRev
 * parents the second under the rev element. Deactivate puts both under the first animator's
 * earlier parent before calling the base. These methods dereference the animators, so the load
 * must finish before any of them run.
 */
using UnityEngine;
using Happy;
using Happy.EffectSystem;
using Foundation;
using Happy.Messages;
using Crashers;
using Crashers.Messages;
using System.Collections.Generic;
using System.Collections;

namespace Crashers.PowerUps
{
    public class FullAuto : PowerUpBase
    {
        private IAssetProvider AssetProvider;

        public FullAuto(PowerUpInfo powerUpInfo, List<PowerUpStatusEffect> powerUpEffects, IHappyMessengerHub messageHub, IAudioController audioController, IAssetProvider assetProvider) : base(powerUpInfo, powerUpEffects, messageHub, audioController)
        {
            AssetProvider = assetProvider;
        }

        public override IPowerupView CreateView()
        {
            return new FullAutoView(Id, this.AudioController, AssetProvider);
        }
    }
}

namespace Crashers
{
    public class FullAutoView : PowerupView
    {
        private Animator effect;
        private Animator effectRev;
        private Transform originalTransformParent;
        private IAssetProvider AssetProvider;

        public FullAutoView(string id, IAudioController audioController, IAssetProvider AssetProvider) : base(id, audioController, false, false, true)
        {
            this.AssetProvider = AssetProvider;
            // The coroutine runs on the task manager, so the constructor returns before either
            // animator field is set.
            TaskManager.Instance.StartCoroutine(SetupEffect());
        }

        private IEnumerator SetupEffect()
        {
            yield return AssetProvider.LoadAssetAsync(EffectId.CR_FX_Pfx_Ped_FullAuto.ToString(), "FullAutoView", 0 ).WaitRoutine();

            effect = AssetProvider.Instantiate(EffectId.CR_FX_Pfx_Ped_FullAuto.ToString(), typeof(FullAutoView)).transform.GetChild(0).GetComponent<Animator>();
            effectRev = AssetProvider.Instantiate(EffectId.CR_FX_Pfx_Ped_FullAuto.ToString(), typeof(FullAutoView)).transform.GetChild(1).GetComponent<Animator>();
        }

        protected override Dictionary<EffectLocationRig.EffectLocation, List<EffectId>> GetEffectsOnLocations()
        {
            Dictionary<EffectLocationRig.EffectLocation, List<EffectId>> dictionary = new Dictionary<EffectLocationRig.EffectLocation, List<EffectId>>();
            List<EffectId> list = new List<EffectId>();
            // Returns an empty map, so this view lists no effects at car locations.
            return dictionary;
        }

        public void EnableEffectRev()
        {
            // Passing false keeps the animator's local position, rotation and scale under the new
            // parent instead of its world placement.
            effectRev.transform.SetParent(UI_Ingame.Instance.GetScreenElementById("TRN_Rev").transform, false);
            effectRev.transform.SetAsFirstSibling();
        }

        public override void StartSoundEffects(CarView view)
        {
            base.StartSoundEffects(view);
            StartLoopSound(AudioItems.PU_FullAutoShift, null);
        }

        public override void Activate(CarView view, bool flipped, Vector3 offset)
        {
            base.Activate(view, flipped, offset);

            // Saved here so that Deactivate can return both animators to this parent.
            originalTransformParent = effect.transform.parent;
            effect.transform.SetParent(UI_Ingame.Instance.GetScreenElementById("BTN_GearShift").transform, false);
            effect.transform.SetAsFirstSibling();
        }

        public override void Deactivate(CarView view)
        {
            effect.transform.SetParent(originalTransformParent, false);
            effectRev.transform.SetParent(originalTransformParent, false);
            effectRev.transform.SetAsFirstSibling();

            // This is called after effectRev's call, so effect ends up as the first child and
            // effectRev as the second.
            effect.transform.SetAsFirstSibling();

            base.Deactivate(view);
        }
    }
}
