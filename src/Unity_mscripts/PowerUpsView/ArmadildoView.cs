/*
 * Two types work together for the Armadildo power-up. ArmadildoView loads and instantiates the
 * effect asset in a coroutine started from its constructor, then keeps the ArmadildoBehaviour
 * taken from it, and asks that behaviour to disable when the view deactivates. When enabled,
 * ArmadildoBehaviour swaps the shader on the player car's matching renderers for an armour shader
 * with its tuned parameters and records the originals. After a ten-second delay, it restores the
 * original shaders and deactivates its own object. The view places no location effects and starts
 * a loop sound with a null transform.
 */
using System.Collections;
using System.Collections.Generic;
using Happy.AudioSystem;
using Happy.EffectSystem;
using UnityEngine;
using Foundation;
using Zenject;

namespace Crashers
{
    
    
	public class ArmadildoBehaviour : MonoBehaviour
    {
        public Shader ArmourEffect;
	    [Inject]
	    private CarProvider CarProvider;        
        
        public float OscillationRate = 63.8f;
        public float Scale = 0.416f;
        public float ModelScale = 1.010f;
        public float Distortion = 0.66f;
        public float ScrollingX = 0;
        public float ScrollingY = 0;
        
        public Color Color1;
        public Color Color2;
        
        /// <summary>
        /// Maps each renderer whose shader was swapped to its original shader. It is rebuilt on
        /// each OnEnable, so only renderers swapped in the latest enable are restored.
        /// </summary>
        private Dictionary<Renderer, Shader> backupShaders;
        
        public void OnEnable()
        {
            Renderer[] renderers = CarProvider.GetCarViewOfRole(CarProvider.CarRole.Player).GetComponentsInChildren<Renderer>();
            backupShaders = new Dictionary<Renderer, Shader>();
            foreach (Renderer renderer in renderers)
            {
                // Only renderers whose shader name starts with this prefix are changed; other
                // renderers keep their shader and are not recorded.
                if (renderer.material.shader.name.StartsWith("Custom/Cars/CarShader"))
                {
                    backupShaders.Add(renderer, renderer.material.shader);
                    renderer.material.shader = ArmourEffect;
                    renderer.material.SetFloat("_XScrollSpeed", ScrollingX);
                    renderer.material.SetFloat("_YScrollSpeed", ScrollingY);
                    renderer.material.SetColor("_Color", Color1);
                    renderer.material.SetColor("_Color2", Color2);
                    renderer.material.SetFloat("_Rate", OscillationRate);
                    renderer.material.SetFloat("_Scale", Scale);
                    renderer.material.SetFloat("_ModelScale", ModelScale);
                    renderer.material.SetFloat("_Distortion", Distortion);
                }
            }
        }

        public void Disable()
        {
            StartCoroutine(Co_Disable());
        }

        /// <summary>
        /// Restoration happens ten seconds after Disable is called, and the object is deactivated
        /// only after the shaders are put back.
        /// </summary>
        private IEnumerator Co_Disable()
        {
            yield return new WaitForSeconds(10.0f);
            foreach (KeyValuePair<Renderer, Shader> entry in backupShaders)
            {
                Renderer renderer = entry.Key;
                Shader shader = entry.Value;
                renderer.material.shader = shader;
            }
            gameObject.SetActive(false);
        }
	}


    public class ArmadildoView : PowerupView
    {
        private IAssetProvider AssetProvider;
        /// <summary>
        /// Stays null until SetupEffect has loaded and instantiated the asset, so a Deactivate
        /// before that skips disabling.
        /// </summary>
        private ArmadildoBehaviour Behaviour;
        public ArmadildoView(string id, IAudioController audioController, IAssetProvider AssetProvider) : base(id, audioController, false, false, true)
        {
            this.AssetProvider = AssetProvider;
            TaskManager.Instance.StartCoroutine(SetupEffect());
        }

        private IEnumerator SetupEffect()
        {
            // The asset must finish loading before Instantiate on the next line can create it.
            yield return AssetProvider.LoadAssetAsync(EffectId.CR_FX_Pfx_Ped_Armadildo.ToString(), 
                "ArmadildoView").WaitRoutine();
            Behaviour = AssetProvider.Instantiate(EffectId.CR_FX_Pfx_Ped_Armadildo.ToString(), typeof(ArmadildoView)).GetComponent<ArmadildoBehaviour>();
        }

        protected override Dictionary<EffectLocationRig.EffectLocation, List<EffectId>> GetEffectsOnLocations()
        {
        	Dictionary<EffectLocationRig.EffectLocation, List<EffectId>> result =
        		new Dictionary<EffectLocationRig.EffectLocation, List<EffectId>>();
        
        	List<EffectId> frontArrowTop = new List<EffectId>();

        	return result;
        }

        public override void StartSoundEffects(CarView view)
        {
            base.StartSoundEffects(view);
			StartLoopSound (AudioItems.PU_Armadildo, null);
			 
        }

        public override void Deactivate(CarView view)
        {
            base.Deactivate(view);
            if (Behaviour != null)
            {
                Behaviour.Disable();
            }
        }
    }
}
