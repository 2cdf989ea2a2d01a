/*
 * Drives a power-up whose visuals are animators moved into the in-game UI rather than effects at
 * car locations. The power-up passes its asset provider to each view it creates. The view's
 * constructor starts a coroutine that loads the effect asset and instantiates it twice, keeping
 * one animator from each copy. Activate moves the first animator under the gear shift button,
 * EnableEffectRev moves the second under the rev element, and Deactivate returns both. Activate,
 * EnableEffectRev and Deactivate all read the animators, so they rely on the setup coroutine
 * having finished.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Happy;
using Happy.EffectSystem;
using Foundation;
using Happy.Messages;
using Crashers;
using Crashers.Messages;

namespace Crashers.PowerUps
{
    public class EezeeShift : PowerUpBase
    {
        private IAssetProvider AssetProvider;

        public EezeeShift(PowerUpInfo powerUpInfo, List<PowerUpStatusEffect> powerUpEffects, IHappyMessengerHub messageHub, IAudioController audioController, IAssetProvider assetProvider) : base(powerUpInfo, powerUpEffects, messageHub, audioController)
        {
            AssetProvider = assetProvider;
        }

        public override IPowerupView CreateView()
        {
            return new EezeeShiftView(Id, this.AudioController, AssetProvider);
        }
    }

}

namespace Crashers
{
    public class EezeeShiftView : PowerupView
    {
        private Animator effect;
        private Animator effectRev;
        private Transform originalTransformParent;
        private IAssetProvider AssetProvider;

        public EezeeShiftView(string id, IAudioController audioController, IAssetProvider AssetProvider) : base(id, audioController, false, false, true)
        {
            this.AssetProvider = AssetProvider;
            // Setup runs as a coroutine on the task manager, so the constructor returns and the
            // animator fields stay null until the load completes.
            TaskManager.Instance.StartCoroutine(SetupEffect());
        }

        private IEnumerator SetupEffect()
        {
            yield return AssetProvider.LoadAssetAsync(EffectId.CR_FX_Pfx_Ped_EezeeShift.ToString(), "EezeeShiftView", 0 ).WaitRoutine();

            effect = AssetProvider.Instantiate(EffectId.CR_FX_Pfx_Ped_EezeeShift.ToString(), typeof(EezeeShiftView)).GetComponentInChildren<Animator>();

            // A second instance is created, so this animator from child index 1 is a separate
            // object that can be reparented apart from the first.
            effectRev = AssetProvider.Instantiate(EffectId.CR_FX_Pfx_Ped_EezeeShift.ToString(), typeof(EezeeShiftView)).transform.GetChild(1).GetComponent<Animator>();
        }

        public void EnableEffectRev()
        {
            // Passing false to SetParent keeps the animator's local position, rotation and scale
            // rather than its world placement.
            effectRev.transform.SetParent(UI_Ingame.Instance.GetScreenElementById("TRN_Rev").transform, false);
            effectRev.transform.SetAsFirstSibling();
        }

        protected override Dictionary<EffectLocationRig.EffectLocation, List<EffectId>> GetEffectsOnLocations()
        {
            Dictionary<EffectLocationRig.EffectLocation, List<EffectId>> dictionary = new Dictionary<EffectLocationRig.EffectLocation, List<EffectId>>();
            List<EffectId> list = new List<EffectId>();
            return dictionary;
        }

        public override void Activate(CarView view, bool flipped, Vector3 offset)
        {
            base.Activate(view, flipped, offset);

            // The parent is recorded before the move so that Deactivate can put both animators
            // back under it.
            originalTransformParent = effect.transform.parent;
            effect.transform.SetParent(UI_Ingame.Instance.GetScreenElementById("BTN_GearShift").transform, false);
            effect.transform.SetAsFirstSibling();
        }

        public override void StartSoundEffects(CarView view)
        {
            base.StartSoundEffects(view);
            StartLoopSound(AudioItems.PU_EezeeShift, null);
        }

        public override void Deactivate(CarView view)
        {
            effect.transform.SetParent(originalTransformParent, false);
            effectRev.transform.SetParent(originalTransformParent, false);
            effectRev.transform.SetAsFirstSibling();

            // This runs after effectRev's SetAsFirstSibling, so effect ends up as the first child
            // and effectRev as the second.
            effect.transform.SetAsFirstSibling();

            base.Deactivate(view);
        }

    }
}
