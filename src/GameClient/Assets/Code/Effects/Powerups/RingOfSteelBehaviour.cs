/*
 * Swaps the player car's body shaders for an armour shader when this object is enabled, and puts
 * the originals back after a delay. OnEnable finds the matching renderers through the injected car
 * provider, records each original shader in a dictionary and applies the tuning fields. Disable
 * waits ten seconds, restores the shaders from that dictionary and deactivates the object, so a
 * later enable starts the cycle again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenject;

namespace Crashers
{
    public class RingOfSteelBehaviour : MonoBehaviour
    {

        public Shader ArmourEffect;
        [Inject]
        private CarProvider CarProvider;
        public float OscillationRate = 63.8f;
        public float Scale = 0.416f;
        public float ModelScale = 1.01f;
        public float Distortion = 0.66f;
        public float ScrollingX;
        public float ScrollingY;
        public Color Color1;
        public Color Color2;
        /// <summary>
        /// Original shader for each swapped renderer, rebuilt on every enable; Co_Disable restores
        /// only what is recorded here.
        /// </summary>
        private Dictionary<Renderer, Shader> backupShaders;

        public void OnEnable()
        {
            Renderer[] rs = this.CarProvider.GetCarViewOfRole(Crashers.CarProvider.CarRole.Player).GetComponentsInChildren<Renderer>();

            this.backupShaders = new Dictionary<Renderer, Shader>();

            foreach (var r in rs)
            {
                // Only renderers using the car shader family are swapped; other renderers keep
                // their shader and are not recorded.
                if (r.material.shader.name.StartsWith("Custom/Cars/CarShader"))
                {
                    this.backupShaders.Add(r, r.material.shader);

		            r.material.shader = this.ArmourEffect;
                    r.material.SetFloat("_XScrollSpeed", ScrollingX);
                    r.material.SetFloat("_YScrollSpeed", ScrollingY);
                    r.material.SetColor("_Color", Color1);
                    r.material.SetColor("_Color2", Color2);
                    r.material.SetFloat("_Rate", OscillationRate);
                    r.material.SetFloat("_Scale", Scale);
                    r.material.SetFloat("_ModelScale", ModelScale);
                    r.material.SetFloat("_Distortion", Distortion);
                }
            }
        }

        public void Disable()
        {
            StartCoroutine(this.Co_Disable());
        }

        private IEnumerator Co_Disable()
        {
            yield return new WaitForSeconds(10);

            foreach (var entry in this.backupShaders)
            {
                entry.Key.material.shader = entry.Value;
            }

            this.gameObject.SetActive(false);
        }
    }
}
