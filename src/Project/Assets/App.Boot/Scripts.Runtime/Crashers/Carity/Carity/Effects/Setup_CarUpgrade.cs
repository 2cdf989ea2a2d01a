/*
 * Development scene component that loads two chosen cars through CarProvider and plays
 * EffectCarUpgrade between them from an on-screen button or an editor action. After injection,
 * Co_LoadAssets loads the first car in the player role and the second in the enemy role, then
 * parks the second below the scene. Run copies the inspector settings into a new effect and plays
 * it, and DidFinish puts the cars back so Run can be used again. A non-null Effect marks a run in
 * progress.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using Crashers;
using Foundation;
using Happy.EffectSystem;
using Happy.Utils;
using UnityEngine;
using Zenject;
using Debug = UnityEngine.Debug;

namespace Dev.Veldalio
{
    public class EffectCarUpgradeSetup : MonoBehaviour
    {
        public AvailableCars CarBefore;

        public AvailableCars CarAfter;

        /// <summary>
        /// Durations are in seconds and are copied into the effect on each Run.
        /// </summary>
        [Range(0.0f, 60.0f)] public float EffectDuration = 3.0f;

        [Range(0.0f, 60.0f)] public float EffectDurationIntro = 3.0f;

        [Range(0.0f, 60.0f)] public float EffectDurationOutro = 3.0f;

        /// <summary>
        /// Only the sign matters; Run turns it into -1 or 1.
        /// </summary>
        [Range(-1.0f, 1.0f)] public float EffectDirection = -1.0f;

        [Range(0.0f, 12.0f)] public float EffectStripeWidth = 2.0f;

        public float EffectStripeTwist = 5.0f;

        public EffectId ParticleEffect = EffectId.PFXCarUpdateSparks;

        private EffectCarUpgrade Effect;

        private CarView CarViewBefore;

        private CarView CarViewAfter;

        [Inject] private IEffectProvider EffectProvider;
        [Inject] private CarProvider CarProvider;

        /// <summary>
        /// Runs after Zenject has filled the injected fields, which loading needs.
        /// </summary>
        [PostInject]
        private void Init()
        {
            Foundation.Task.StartCoroutineAsTask(Co_LoadAssets(), string.Empty);
        }

        [ExposeMethodInEditor("Run, Bitch, RUUUUUNNN!!")]
        public void Run()
        {
            // Blocks a second run until DidFinish clears Effect.
            if (this.Effect != null)
            {
                return;
            }

            // The car views stay null until Co_LoadAssets has finished.
            if (this.CarViewBefore == null || this.CarViewAfter == null)
            {
                return;
            }

            ////////////////////////////////////////////////////
            // Effect Playgound
            ////////////////////////////////////////////////////

            // Remove sound.
            TriggerableSound[] sounds;
            // Strips every TriggerableSound from both cars before playing; they are not restored
            // afterwards.
            sounds = this.CarViewBefore.gameObject.GetComponentsInChildren<TriggerableSound>();
            foreach (var sound in sounds)
            {
                Destroy(sound);
            }
            sounds = this.CarViewAfter.gameObject.GetComponentsInChildren<TriggerableSound>();
            foreach (var sound in sounds)
            {
                Destroy(sound);
            }

            // Is null when this object has no Camera, and then the effect skips the focal-size
            // intro and outro.
            Camera camera = GetComponent<Camera>();

            this.EffectDirection = this.EffectDirection < 0.0f ? -1 : 1;

            // Times the synchronous part of creating and starting the effect, then separately the
            // Update call.
            var stopwatch = new Stopwatch();
            stopwatch.Start();
            
            // Both cars are placed at the origin so they overlap during the sweep.
            this.CarViewBefore.gameObject.transform.position = Vector3.zero;
            this.CarViewAfter.gameObject.transform.position = Vector3.zero;

            this.Effect = new EffectCarUpgrade(this.EffectProvider);
            this.Effect.EffectDurationMain = this.EffectDuration;
            this.Effect.EffectDurationIntro = this.EffectDurationIntro;
            this.Effect.EffectDurationOutro = this.EffectDurationOutro;
            this.Effect.EffectDirection = this.EffectDirection;
            this.Effect.EffectStripeWidth = this.EffectStripeWidth;
            this.Effect.EffectStripeTwist = this.EffectStripeTwist;
            this.Effect.CallBackOnFinish = this.DidFinish;
            this.Effect.SetParticleEffect(this.ParticleEffect);
                

            this.Effect.Play(this.CarViewBefore, this.CarViewAfter, camera);
            
            var time = stopwatch.Elapsed;
            UnityEngine.Debug.Log("=============== Setup Upgrade Shader Milliseconds: " + time.TotalMilliseconds);
            stopwatch.Reset();
            stopwatch.Start();
            this.Update();
            stopwatch.Stop();
            time = stopwatch.Elapsed;
            UnityEngine.Debug.Log("=============== Update Upgrade Shader Milliseconds: " + time.TotalMilliseconds);
        }
        
        private IEnumerator Co_LoadAssets()
        {
            var dummyConfigPlayer = new CarConfig();
            dummyConfigPlayer.AssetId = this.CarBefore.ToString();
            dummyConfigPlayer.CarId = this.CarBefore.ToString();

            var dummyConfigEnemy = new CarConfig();
            dummyConfigEnemy.AssetId = this.CarAfter.ToString();
            dummyConfigEnemy.CarId =  this.CarAfter.ToString();

            yield return this.CarProvider.LoadCar(CarProvider.CarRole.Player, dummyConfigPlayer).WaitInCoroutine();
            this.CarProvider.ShowCar(CarProvider.CarRole.Player);
            this.CarProvider.GetCarViewOfRole(CarProvider.CarRole.Player).EffectLocationRig.Init();

            yield return this.CarProvider.LoadCar(CarProvider.CarRole.Enemy, dummyConfigEnemy).WaitInCoroutine();
            this.CarProvider.ShowCar(CarProvider.CarRole.Enemy);
            this.CarProvider.GetCarViewOfRole(CarProvider.CarRole.Enemy).EffectLocationRig.Init();

            this.CarViewBefore = this.CarProvider.GetCarViewOfRole(CarProvider.CarRole.Player);
            this.CarViewAfter = this.CarProvider.GetCarViewOfRole(CarProvider.CarRole.Enemy);

            // Parks the second car ten units down so only the first is seen until the effect runs.
            this.CarViewAfter.gameObject.transform.position = new Vector3(0, -10, 0);
        }

        private void DidFinish()
        {
            Debug.Log("=============== Car Upgrade Effect Did Finish!");
            this.CarViewAfter.gameObject.transform.position = new Vector3(0, -10, 0);
            // Re-activates the first car, which the main phase deactivated; clearing Effect allows
            // Run again.
            this.CarViewBefore.gameObject.SetActive(true);
            this.Effect = null;
        }

        private void Update()
        {
        }

        void OnGUI()
        {
            if (GUI.Button(
                    new Rect(10, 75, Screen.width / 4, Screen.height / 8),
                    "Play Car Upgrade Effect"))
            {
                this.Run();
            }
        }
    }
}
