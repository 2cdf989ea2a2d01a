/*
 * Drives the armour powerup's look through a separately loaded behaviour rather than the effect
 * rig. The constructor starts a coroutine that loads and instantiates the asset and keeps its
 * RingOfSteelBehaviour. Because the location map is empty, the base class spawns and stops
 * nothing. Sound goes through the shared loop sound, and Deactivate also hands off to the
 * behaviour.
 */
namespace Crashers
{
    using Happy.EffectSystem;
    using System.Collections;
    using System.Collections.Generic;
    using Happy;
    using UnityEngine;
    using Foundation;
    using Happy.Tweening;

    public class RingOfSteelView : PowerupView
    {
        private IAssetProvider AssetProvider;
        private RingOfSteelBehaviour Behaviour;

        /// <summary>
		/// Initializes a new instance of the <see cref="RingOfSteelView"/> class.
        /// </summary>
        /// <param name="id">The id of the power up.</param>
        /// <param name="audioController">The audio controller.</param>
        /// <param name="AssetProvider"></param>
        public RingOfSteelView(string id, IAudioController audioController, IAssetProvider AssetProvider) : base(id, audioController, false, false, true)
        {
            this.AssetProvider = AssetProvider;
            // Runs asynchronously, so Behaviour stays null until the asset has loaded and been
            // instantiated.
            TaskManager.Instance.StartCoroutine(SetupEffect());
        }

        private IEnumerator SetupEffect()
        {
            yield return this.AssetProvider.LoadAssetAsync(Happy.EffectSystem.EffectId.CR_FX_Pfx_Ped_RingOfSteel.ToString(), "RingOfSteelView").WaitRoutine();
            GameObject go = this.AssetProvider.Instantiate(Happy.EffectSystem.EffectId.CR_FX_Pfx_Ped_RingOfSteel.ToString(), typeof(RingOfSteelView));
            this.Behaviour = go.GetComponent<RingOfSteelBehaviour>();
        }

        /// <summary>
        /// Gets the provided effect location.
        /// </summary>
        /// <returns>The list of effects on a location.</returns>
        protected override Dictionary<EffectLocationRig.EffectLocation, List<EffectId>> GetEffectsOnLocations()
        {
            var map = new Dictionary<EffectLocationRig.EffectLocation, List<EffectId>>();
            // Empty, so base Activate spawns no rig effects and base Deactivate stops none.
            return map;
        }

        public override void StartSoundEffects(CarView view)
        {
            base.StartSoundEffects(view);
            StartLoopSound(AudioItems.PU_RingOfSteel);
        }

        public override void Deactivate(CarView view)
        {
            base.Deactivate(view);
            // Guards against deactivation before SetupEffect has finished; Disable runs on each
            // call, whatever the base did with the reference count.
            if (this.Behaviour != null)
            {
				this.Behaviour.Disable();
            }
        }
    }
}
