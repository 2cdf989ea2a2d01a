/*
 * Turns a burnt-car look on or off by switching the CAR_SHADER_EFFECT_BURNT keyword on the
 * renderers of a car's main body, parts and wheels. Enabling also parents a ShaderUnityTimeUpdater
 * object to the car and writes the blend start time, fade duration, strength and car bounds as
 * global shader values. Disabling removes that updater. In preview mode the keyword is switched
 * globally rather than per material, and Preheat clears it both ways without touching the updater.
 */
using UnityEngine;

namespace Crashers
{
    /// <summary>
    /// http://wiki.unity3d.com/index.php/HSVToRGB
    /// http://forum.unity3d.com/threads/rendering-with-replacement-shaders.17087/page-2
    /// http://docs.unity3d.com/530/Documentation/Manual/SL-RenderTags.html?_ga=1.111521185.388403800.1433166021
    /// http://docs.unity3d.com/Manual/SL-ShaderReplacement.html
    /// http://docs.unity3d.com/Manual/SL-Shader.html#subshader
    /// https://en.wikibooks.org/wiki/Cg_Programming/Unity/Shadows
    /// http://docs.nvidia.com/cg/Cg_3.1_April2012_ReferenceManual.pdf
    /// </summary>
    public class EffectCarBurnt
    {
        /// <summary>
        /// Written to the global _globalBurntStrength only when the effect is enabled, so later
        /// changes take effect at the next Enable.
        /// </summary>
        public float BurntStrength;
        
        /// <summary>
        /// Fade-in length in seconds, paired with the Time.time start written on Enable.
        /// </summary>
        public float DurationEffectFadeIn = 1;

        const string ShaderEffectKeyWord = "CAR_SHADER_EFFECT_BURNT";
        
        public void Enable(CarView target, bool isPreviewMode = false)
        {
            SetEffectEnabled(target, true, isPreviewMode);
        }

        public void Disable(CarView target, bool isPreviewMode = false)
        {
            SetEffectEnabled(target, false, isPreviewMode);
        }

        public void Preheat(CarView target)
        {
            SetEffectEnabled(target, false, false, true);
        }

        /// <summary>
        /// The renderer work runs in every mode; only the non-preheat path creates or removes the
        /// time updater.
        /// </summary>
        void SetEffectEnabled(CarView target, bool enabled, bool isPreviewMode, bool isPreheat = false)
        {
            if (!isPreheat)
            {
                if (enabled)
                {
                    var aGameObject = ShaderUnityTimeUpdater.CreateUpdater();
                    aGameObject.transform.SetParent(target.transform);

                    // Global values are set after the updater exists and before any keyword is
                    // enabled.
                    SetEffectShaderValues(target);
                }
                else
                {
                    ShaderUnityTimeUpdater.RemoveUpdater(target.gameObject);
                }
            }

            Renderer aRenderer = null;
            // Each renderer lookup is skipped when the object has no Renderer.
            if (target.MainBody != null)
            {
                aRenderer = target.MainBody.GetComponent<Renderer>();
                if (aRenderer)
                {
                    SetEffectEnabled(aRenderer, enabled, isPreviewMode, isPreheat);
                }
            }

            foreach (CarPart aCarPart in target.CarParts)
            {
                aRenderer = aCarPart.GetComponent<Renderer>();

                if (aRenderer)
                {
                    SetEffectEnabled(aRenderer, enabled, isPreviewMode, isPreheat);
                }
            }

            foreach (CarWheel aCarWheel in target.CarWheels)
            {
                aRenderer = aCarWheel.GetComponent<Renderer>();

                if (aRenderer)
                {
                    SetEffectEnabled(aRenderer, enabled, isPreviewMode, isPreheat);
                }
            }
        }

        /// <summary>
        /// Per-renderer switch. In Unity, renderer.material gives that renderer its own material
        /// instance, so the non-preview path affects only this car; preview mode switches the
        /// keyword for all shaders instead.
        /// </summary>
        void SetEffectEnabled(Renderer renderer, bool enabled, bool isPreviewMode, bool isPreheat = false)
        {
            if (isPreheat)
            {
                // Preheat clears both the per-material and the global keyword.
                renderer.material.DisableKeyword(ShaderEffectKeyWord);
                Shader.DisableKeyword(ShaderEffectKeyWord);
            }
            else
            {
                if (isPreviewMode)
                {
                    if (enabled)
                    {
                        Shader.EnableKeyword(ShaderEffectKeyWord);
                    }
                    else
                    {
                        Shader.DisableKeyword(ShaderEffectKeyWord);
                    }
                }
                else
                {
                    if (enabled)
                    {
                        renderer.material.EnableKeyword(ShaderEffectKeyWord);
                    }
                    else
                    {
                        renderer.material.DisableKeyword(ShaderEffectKeyWord);
                    }
                }
            }
        }

        /// <summary>
        /// Strength, fade duration and start time are written as globals, so the last Enable call
        /// sets them for every shader reading these names.
        /// </summary>
        void SetEffectShaderValues(CarView target)
        {
            Shader.SetGlobalFloat("_globalBurntTimeBeginBlendIn", Time.time);
            Shader.SetGlobalFloat("_globalBurntDurationBlendIn", DurationEffectFadeIn);
            Shader.SetGlobalFloat("_globalBurntStrength", BurntStrength);
            {
                // The bounds size is doubled, so a 2 x 1 x 4 box gives 4 x 2 x 8; the center is
                // passed unchanged.
                var showWorldSpaceAABBSize = target.Bounds.size * 2;
                Shader.SetGlobalVector("_globalBurntAABB", showWorldSpaceAABBSize);
            }
            {
                var center = target.Bounds.center;
                Shader.SetGlobalVector("_globalBurntCenter", center);
            }
        }
    }
}
