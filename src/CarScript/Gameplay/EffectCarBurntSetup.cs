/*
 * Scene helper for trying the burnt effect. After injection it loads the chosen car type into
 * CarProvider's Player slot, shows it and targets its view. On-screen buttons and editor-exposed
 * methods then enable, disable or preheat the effect and log how long enable and preheat took.
 */
using System;
using System.Collections;
using Crashers;
using Foundation;
using Happy.Utils;
using UnityEngine;
using Zenject;

namespace Dev.Veldalio
{
    public class EffectCarBurntSetup : MonoBehaviour
    {
        /// <summary>
        /// Replaced by the loaded player view once loading finishes; until then the buttons act on
        /// whatever the inspector assigned.
        /// </summary>
        public CarView Target;
        public AvailableCars TargetCarType;
        /// <summary>
        /// Copied into the effect's BurntStrength on every TestOn.
        /// </summary>
        [Range(0, 1)]
        public float BurntStrength;
        [Inject] CarProvider CarProvider;
        private EffectCarBurnt _effect;
        
        [Range(0, 10)]
        public float DurationBlendIn = 0.5f;

        /// <summary>
        /// Starts loading as a coroutine wrapped in a Task, and the result is not awaited.
        /// </summary>
        [PostInject]
        void Init()
        {
            Task.StartCoroutineAsTask(Co_LoadAssets());
        }

        /// <summary>
        /// Created on first use and reused by TestOn and Preheat.
        /// </summary>
        private EffectCarBurnt Effect
        {
            get
            {
                if (_effect == null)
                {
                    _effect = new EffectCarBurnt();
                }
                return _effect;
            }
        }

        private IEnumerator Co_LoadAssets()
        {
            // The enum name serves as both AssetId and CarId of a config with no other fields set.
            var dummyConfigPlayer = new CarConfig();
            dummyConfigPlayer.AssetId = TargetCarType.ToString();
            dummyConfigPlayer.CarId = TargetCarType.ToString();

            yield return CarProvider.LoadCar(CarProvider.CarRole.Player, dummyConfigPlayer).WaitInCoroutine();

            CarProvider.ShowCar(CarProvider.CarRole.Player);
            // The effect location rig is initialised before Target is set.
            CarProvider.GetCarViewOfRole(CarProvider.CarRole.Player).EffectLocationRig.Init();
            Target = CarProvider.GetCarViewOfRole(CarProvider.CarRole.Player);
        }

        /// <summary>
        /// Copies inspector values into the effect, then times only the Enable call with a
        /// stopwatch and stores the result for OnGUI.
        /// </summary>
        [ExposeMethodInEditor("Test On")]
        public void TestOn()
        {
            Effect.DurationEffectFadeIn = DurationBlendIn;
            Effect.BurntStrength = BurntStrength;
            bool isPreviewMode = false;
            var stopWatch = new System.Diagnostics.Stopwatch();
            stopWatch.Start();
            Effect.Enable(Target, isPreviewMode);
            TimeSpan aTimeSpan = stopWatch.Elapsed;
            LastRunMilliseconds = aTimeSpan.TotalMilliseconds;
            Debug.Log("=============== Effect Car Burnt Milliseconds: " + aTimeSpan.TotalMilliseconds);
        }

        [ExposeMethodInEditor("Test Off")]
        public void TestOff()
        {
            // Uses a fresh instance, since disabling reads no stored values; it only removes the
            // updater and clears keywords.
            var effect = new EffectCarBurnt();
            bool isPreviewMode = false;
            effect.Disable(Target, isPreviewMode);
        }

        double LastRunMilliseconds;
        
        /// <summary>
        /// Immediate-mode buttons at fixed screen rectangles; the label shows the last measured
        /// time.
        /// </summary>
        void OnGUI()
        {
            if (GUI.Button(new Rect(50, 50, 200, 50), "Enable"))
            {
                TestOn();
            }
            if (GUI.Button(new Rect(50, 150, 200, 50), "Disable"))
            {
                TestOff();
            }
            if (GUI.Button(new Rect(50, 250, 200, 50), "Preheat"))
            {
                var stopWatch = new System.Diagnostics.Stopwatch();
                stopWatch.Start();
                Effect.Preheat(Target);
                TimeSpan aTimeSpan = stopWatch.Elapsed;
                LastRunMilliseconds = aTimeSpan.TotalMilliseconds;
                Debug.Log("=============== Preheat Car Burnt Milliseconds: " + aTimeSpan.TotalMilliseconds);
            }
            GUI.Label(new Rect(50, 350, 300, 50), "Milliseconds: " + LastRunMilliseconds);
        }
    }
}
