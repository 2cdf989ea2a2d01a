/*
 * Plays a car upgrade transition that sweeps a textured stripe along the car, swapping from the
 * old model to the new one while particles ride the stripe. Play starts a coroutine chain in a
 * fixed order: load the particle effect, blend the camera's focal size up, run the main sweep,
 * blend the focal size back, then Stop. Setup swaps the upgrade shaders onto both cars' materials
 * and records fade values. Each frame, shader parameters, fades and particle positions are driven
 * from the shared EffectProgress. CleanUp and Stop undo this state and fire the finish callback.
 */
#define FEEDBACK_WARNING_ENABLED

using System;
using System.Collections;
using System.Collections.Generic;
using Happy;
using Happy.EffectSystem;
using Happy.Feedback_;
using Foundation;
using Happy.Utils;
using UnityEngine;

namespace Crashers
{
    public class EffectCarUpgrade
    {
        private const string ShaderNameOpaque = "Hidden/Cars/CarShaderOpaqueLightingShadowsUpgrade";
        private const string ShaderNameTransparent = "Hidden/Cars/CarShaderTransparentLightingShadowsUpgrade";
    	private const string LOG_TAG = "EffectCarUpgrade";
    	private const string LOADER_ID = "System://EffectCarUpgrade";

        /// <summary>
        /// Cast to int and sent as the w component of _upgradeParams, so the shader can tell the
        /// outgoing car (0) from the incoming car (1).
        /// </summary>
        private enum EffectCarUpgradeSegmentIndex
        {
            Before = 0,
            After = 1
        }

        /// <summary>
        /// Invoked at the end of Stop, after the outro has finished and the particle effects have
        /// been released.
        /// </summary>
        public System.Action CallBackOnFinish;

        //! General
        public float EffectDurationMain = 2f;
        public float EffectDurationIntro = 1f;
        public float EffectDurationOutro = 1f;
        public float EffectDirection = 1f;
        public float EffectStripeWidth = 1f;
        public float EffectStripeTwist = 2f;
        public string EffectTextureFireRingName = "HappyEffects/EffectCarUpgradeStripe";
        /// <summary>
        /// Maps an original shader name to its upgrade variant. Renderers whose shader name is not
        /// a key keep their shader and get no sweep parameters.
        /// </summary>
        private Dictionary<string, Shader> ShaderToReplaceTable = new Dictionary<string, Shader>()
        {
            { "Custom/Cars/CarShaderOpaqueLightingShadows", Shader.Find("Hidden/Cars/CarShaderOpaqueLightingShadowsUpgrade") },
            { "Custom/Cars/CarShaderTransparentLighting", Shader.Find("Hidden/Cars/CarShaderTransparentLightingShadowsUpgrade") },
        };
        /// <summary>
        /// Setting this to EffectId.None skips both the loading and the spawning of particles.
        /// </summary>
        private Happy.EffectSystem.EffectId EffectParticleId = Happy.EffectSystem.EffectId.PFXCarUpdateSparks;

        //! Runtime
        private float EffectProgress;
        /// <summary>
        /// The incoming car's transform; the stripe's centre and orientation follow it every frame.
        /// </summary>
        private Transform EffectTargetTransform;
        private float PositionBeginZ;
        private float PositionEndZ;
        /// <summary>
        /// Body sample points, one per particle effect. They are stored as Vector2, so only x and y
        /// are kept; they are later passed on as a Vector3 with z = 0.
        /// </summary>
        private Vector2[] PositionListBodies;
        private Effect[] ParticleEffectList;
        private Texture2D TextureStripe;
        private IEffectProvider EffectProvider;

        //! Lookup Tables
        private Dictionary<Renderer, FadeObject> LookupTableObjectsToFadeIn;
        private Dictionary<Renderer, FadeObject> LookupTableObjectsToFadeOut;
        /// <summary>
        /// Hold each swapped renderer's previous shader, so CleanUp can restore it. The keys are
        /// also the renderers that UpdateShader updates each frame.
        /// </summary>
        private Dictionary<Renderer, Shader> RecoveryLookupTableBefore;
        private Dictionary<Renderer, Shader> RecoveryLookupTableAfter;

    	public EffectCarUpgrade(IEffectProvider effectProvider)
        {
			EffectProvider = effectProvider;

	        IsPlaying = false;
	        IsPlayingEffectMain = false;
        }


        ////////////////////////////////////////////////////////////
        //! Interface
        ////////////////////////////////////////////////////////////
        public bool IsPlaying { get; private set; }
        public bool IsPlayingEffectMain { get; private set; }

        /// <summary>
        /// Throws on a null car. A call made while an upgrade is already running starts nothing and
        /// returns Task.EmptyTask. Otherwise the old car is shown, the new one hidden, and
        /// IsPlaying stays true until Stop runs at the end of the coroutine.
        /// </summary>
        public Task Play(CarView carBefore, CarView carAfter, Camera camera = null, bool shouldRestoreMaterials = true)
        {
            if (carBefore == null) { throw new ArgumentNullException("CarView carBefore"); }
            if (carAfter == null) { throw new ArgumentNullException("CarView carAfter"); }

            if (!IsPlaying)
            {
                carBefore.gameObject.SetActive(true);
                carAfter.gameObject.SetActive(false);
                IsPlaying = true;
                return Task.StartCoroutineAsTask(Play_Co(carBefore, carAfter, camera, shouldRestoreMaterials), string.Empty);
            }
            return Task.EmptyTask;
        }

        /// <summary>
        /// EffectId.None is accepted with only a warning, and it turns particles off for the next
        /// play.
        /// </summary>
        public void SetParticleEffect(EffectId effectId)
        {
            if (effectId == EffectId.None)
            {
                Feedback.Warning(LOG_TAG, "Upgrade effect has no particle effect assigned!");
            }

            this.EffectParticleId = effectId;
        }

        /// <summary>
        /// Unlike the EffectId overload, a name that resolves to EffectId.None throws instead of
        /// turning particles off.
        /// </summary>
        public void SetParticleEffect(string effectName)
        {
            var id = Happy.EffectSystem.EffectGenerics.GetEffectId(effectName);
            if (id == EffectId.None)
            {
                throw new Exception("Effect with name " + effectName + " does not exsist!");
            }

            this.EffectParticleId = id;
        }

        private IEnumerator Play_Co(CarView carBefore, CarView carAfter, Camera camera, bool shouldRestoreMaterials)
        {
            if (EffectParticleId != EffectId.None)
            {
                // The effect must finish loading before Setup calls GetEffect for the particle
                // instances.
                yield return EffectProvider.LoadEffect(EffectParticleId, LOADER_ID).WaitInCoroutine();
            }

            // Used only when the camera has a CombinedImageEffects component. Otherwise the outro
            // gets a null component and does nothing.
            float oldFocalSize = 2f;
            CombinedImageEffects cameraPostEffect = null;
            if (camera != null)
            {
                cameraPostEffect = camera.GetComponent<CombinedImageEffects>();

                if (cameraPostEffect != null)
                {
                    oldFocalSize = cameraPostEffect.focalSize;
                    yield return Task.StartCoroutineAsTask(PlayIntor_Co(cameraPostEffect), string.Empty).WaitInCoroutine();
                }
            }

            yield return Task.StartCoroutineAsTask(PlayMainEffect_Co(carBefore, carAfter, camera, shouldRestoreMaterials), string.Empty).WaitInCoroutine();

            // Runs even without a post effect, because PlayOutro_Co handles a null component
            // itself.
            yield return Task.StartCoroutineAsTask(PlayOutro_Co(cameraPostEffect, oldFocalSize), string.Empty).WaitInCoroutine();

            Stop(shouldRestoreMaterials);
            yield return null;
        }

        private IEnumerator PlayIntor_Co(CombinedImageEffects cameraPostEffect)
        {
            if (cameraPostEffect != null)
            {
                float tempFocalSize = 2f;
                // The step size is fixed from the starting gap. Example: focalSize 1.5 gives a
                // delta of 0.5, so the value rises by 0.5 per EffectDurationIntro seconds and the
                // blend takes about one intro duration. A start value already at or above 2 skips
                // the loop.
                float beginEndDelta = tempFocalSize - cameraPostEffect.focalSize;
                while (cameraPostEffect.focalSize < tempFocalSize)
                {
                    cameraPostEffect.focalSize = cameraPostEffect.focalSize + (beginEndDelta * Time.deltaTime / EffectDurationIntro);
                    
                    yield return new WaitForEndOfFrame();
                }
            }

            yield return null;
        }

        private IEnumerator PlayOutro_Co(CombinedImageEffects cameraPostEffect, float oldFocalSize)
        {
            if (cameraPostEffect != null)
            {
                // The delta is negative when the current value is above the saved one, so each
                // step lowers focalSize. Mathf.Max clamps the last step so it lands exactly on
                // oldFocalSize.
                float beginEndDelta = oldFocalSize - cameraPostEffect.focalSize;
                while (cameraPostEffect.focalSize > oldFocalSize)
                {
                    cameraPostEffect.focalSize = Mathf.Max(
                            oldFocalSize,
                            cameraPostEffect.focalSize + (beginEndDelta * Time.deltaTime / EffectDurationOutro));
                    
                    yield return new WaitForEndOfFrame();
                }
            }

            yield return null;
        }

        private IEnumerator PlayMainEffect_Co(CarView carBefore, CarView carAfter, Camera camera, bool shouldRestoreMaterials)
        {
            this.Setup(carBefore, carAfter, camera);

    	    IsPlayingEffectMain = true;

            carAfter.gameObject.SetActive(true);
    
            if (ParticleEffectList != null)
            {
                for (var i = 0; i < ParticleEffectList.Length; i++)
                {
                    ParticleEffectList[i].Play();
                }
            }  

            EffectProgress = 0f;
            float effectLength = this.GetEffectLength();
    	    // Progress has to run past 1 by the stripe width, measured in effect lengths, so the
    	    // stripe can leave the car fully. Example: length 4 and width 1 give (1/4)·5 = 1.25.
    	    float normailzedEffectDurationPlusStripeWidth = (1f / effectLength) * (EffectStripeWidth + effectLength);
            while (EffectProgress < normailzedEffectDurationPlusStripeWidth)
            {
                // The step is scaled by the same factor, so the whole sweep still takes
                // EffectDurationMain seconds. With 1.25 and a 2 s duration, progress reaches 1
                // after 1.6 s.
                EffectProgress += (Time.deltaTime / EffectDurationMain) * normailzedEffectDurationPlusStripeWidth;
                UpdateMainEffect();
                // Fades stop changing once progress passes 1, which leaves the old car's lights
                // and shadow fully faded out and the new car's fully faded in.
                if (EffectProgress <= 1f)
                {
                        UpdateFadeObjects(LookupTableObjectsToFadeOut, 1f - EffectProgress);
                        UpdateFadeObjects(LookupTableObjectsToFadeIn, EffectProgress);
                }

    			if(ParticleEffectList != null)
    			{
    				for (var i = 0; i < ParticleEffectList.Length; i++)
    				{
                        // Particle i is paired with body point i. Setup creates at most two
                        // particles, matching the two entries of PositionListBodies.
                        UpdateParticleEffect(ParticleEffectList[i], PositionListBodies[i], normailzedEffectDurationPlusStripeWidth);
    				}
    			}

                yield return new WaitForEndOfFrame();
            }
    
            // The old car is hidden only after the stripe has fully passed, and CleanUp runs after
            // that.
            carBefore.gameObject.SetActive(false);

    	    IsPlayingEffectMain = false;
    
    		this.CleanUp(shouldRestoreMaterials);
        }

        /// <summary>
        /// Clears IsPlaying before the callback runs, so the callback may call Play again.
        /// </summary>
        private void Stop(bool shouldRestoreMaterials)
        {
            IsPlaying = false;

    		if(ParticleEffectList != null)
    		{
    			for (var i = 0; i < ParticleEffectList.Length; i++)
    			{
    				EffectProvider.ReleaseEffect(ParticleEffectList[i]);
    			}

    			ParticleEffectList = null;
    		}
    
            if (CallBackOnFinish != null)
            {
                CallBackOnFinish();
            }
        }
    
        private void Setup(CarView carBefore, CarView carAfter, Camera camera)
        {
            // Must run before the shader swap and before the particle spawn: it sets the begin and
            // end z that GetEffectLength uses, and it returns how many particles to create.
            int numberOfParticles = SetupTransforms(carBefore, carAfter);
            
            // Normalises any value to ±1, with 0 mapped to +1. Later math multiplies by
            // EffectDirection and relies on that magnitude.
            this.EffectDirection = (EffectDirection < 0f ? -1 : 1);
            
            this.TextureStripe = Resources.Load(this.EffectTextureFireRingName) as Texture2D;
            // Each car's shaders are swapped before its fade values are read.
            this.RecoveryLookupTableAfter = this.ReplaceShadersAndReturnRecoveryLookupTable(carAfter);
            this.RecoveryLookupTableBefore = this.ReplaceShadersAndReturnRecoveryLookupTable(carBefore);
            this.LookupTableObjectsToFadeOut = this.SetupFadeObjectLookupTable(carBefore);
            this.LookupTableObjectsToFadeIn = this.SetupFadeObjectLookupTable(carAfter);
    
    		if (EffectParticleId != EffectId.None)
    		{
    			ParticleEffectList = new Effect[numberOfParticles];
    			for (var i = 0; i < numberOfParticles; i++)
    			{
    				ParticleEffectList[i] = EffectProvider.GetEffect(EffectParticleId);
    			}
    		}
        }
    
        /// <summary>
        /// The rotations are set to identity while the rig points are sampled, so the world z
        /// values measure along the car's own forward axis. They are restored afterwards. Begin
        /// takes the rearmost Back point of the two cars and End the frontmost Front point, so the
        /// sweep covers the longer car.
        /// </summary>
        private int SetupTransforms(CarView carBefore, CarView carAfter)
        {
            this.EffectTargetTransform = carAfter.transform;
            
            Quaternion rotationUntouchedBefore = carBefore.transform.rotation;
            Quaternion rotationUntouchedAfter = carAfter.transform.rotation;
            carBefore.transform.rotation = Quaternion.identity;
            carAfter.transform.rotation = Quaternion.identity;

    	    this.PositionBeginZ = Mathf.Min(
                    carBefore.EffectLocationRig.GetLocationTransform(EffectLocationRig.EffectLocation.Back).position.z,
                    carAfter.EffectLocationRig.GetLocationTransform(EffectLocationRig.EffectLocation.Back).position.z);
            this.PositionEndZ = Mathf.Max(
                    carBefore.EffectLocationRig.GetLocationTransform(EffectLocationRig.EffectLocation.Front).position.z,
                    carAfter.EffectLocationRig.GetLocationTransform(EffectLocationRig.EffectLocation.Front).position.z);

            this.PositionListBodies = new Vector2[] {
                carBefore.EffectLocationRig.GetLocationTransform(
                        EffectLocationRig.EffectLocation.Body_Primary).position,
                carBefore.EffectLocationRig.GetLocationTransform(
                        EffectLocationRig.EffectLocation.Body_Secondary).position
            };
    
    		// Two body points closer than about 0.71 units (squared distance under 0.5) share one
    		// particle. Otherwise each point gets its own particle.
    		int numberOfParticles = (PositionListBodies[0] - PositionListBodies[1]).sqrMagnitude < 0.5f ? 1 : 2;
    
            carBefore.transform.rotation = rotationUntouchedBefore;
            carAfter.transform.rotation = rotationUntouchedAfter;

            return numberOfParticles;
        }
    
        /// <summary>
        /// Collects the glow-light and shadow renderers of one car together with their original and
        /// invisible values. Dictionary.Add throws if one renderer appears in two of these lists.
        /// </summary>
        private Dictionary<Renderer, FadeObject> SetupFadeObjectLookupTable(CarView target)
        {
            Dictionary<Renderer, FadeObject> lookupTable = new Dictionary<Renderer, FadeObject>();

            var faders = new List<MeshRenderer>[] {
                target.GlowLightsMeshRendererFront,
                target.GlowLightsMeshRendererBack,
                target.GlowLightsStreetMeshRendererFront,
                target.GlowLightsStreetMeshRendererBack
            };
    
            foreach (var fader in faders)
            {
                // Fully transparent black, so glow colours blend toward it as alpha falls.
                Color colorInvisible = new Color(0f, 0f, 0f, 0f);
                foreach (var meshRenderer in fader)
                {
                    FadeObject fadeObject = new FadeObject();
                    fadeObject.FadeValueType = typeof(Color);
                    fadeObject.ShaderPropertyName = "_Color";
                    // Reading renderer.material gives this renderer its own material instance, so
                    // fades do not change shared materials.
                    fadeObject.FadeValueOriginal = meshRenderer.material.GetColor(fadeObject.ShaderPropertyName);
                    fadeObject.FadeValueInvisible = colorInvisible;
                    lookupTable.Add(meshRenderer, fadeObject);
                }
            }
    
            // The true argument also collects renderers on inactive children; the car being faded
            // in starts out inactive.
            var shadowRenderers = target.ShadowPlane.GetComponentsInChildren<Renderer>(true);
            foreach (var shadowRenderer in shadowRenderers)
            {
                FadeObject fadeObject = new FadeObject();
                fadeObject.FadeValueType = typeof(float);
                fadeObject.ShaderPropertyName = "_node_7";
                fadeObject.FadeValueOriginal = shadowRenderer.material.GetFloat(fadeObject.ShaderPropertyName);
                // Shadow renderers fade a float property toward 1 instead of a colour toward
                // transparent.
                fadeObject.FadeValueInvisible = 1f;
                lookupTable.Add(shadowRenderer, fadeObject);
            }
            
            return lookupTable;
        }
    
        private void UpdateMainEffect()
        {
            // The guard matters because UpdateMainEffect only runs from the main loop, between the
            // two IsPlayingEffectMain assignments.
            if (IsPlayingEffectMain)
            {
                Quaternion effectOrientation = EffectTargetTransform.rotation;
                Vector3 effectCenter;
                effectCenter = (EffectTargetTransform.position + this.GetEffectCenterOffset(effectOrientation));
                float effectLength = this.GetEffectLength();

                // Update shader for car that is fading out.
                this.UpdateShader(this.RecoveryLookupTableBefore, effectCenter, effectOrientation, effectLength, EffectCarUpgradeSegmentIndex.Before);
    
                // Update shader for car that is fading in.
                this.UpdateShader(this.RecoveryLookupTableAfter, effectCenter, effectOrientation, effectLength, EffectCarUpgradeSegmentIndex.After);
            }
        }
    
        private void UpdateShader(Dictionary<Renderer, Shader> recoveryLookupTable, Vector3 effectCenter, Quaternion effectOrientation, float effectLength, EffectCarUpgradeSegmentIndex segmentIndex)
        {
    		foreach (var shaderContainingRenderer in recoveryLookupTable.Keys)
            {
                // x = 1 - progress runs from 1 down to 1 - normalized (for example -0.25). y is
                // the inverted sweep direction, z the effect length, w the segment.
                shaderContainingRenderer.material.SetVector(
                        "_upgradeParams",
                        new Vector4(1f - EffectProgress, -EffectDirection, effectLength, (int)segmentIndex));
                shaderContainingRenderer.material.SetVector(
                        "_stripeParams",
                        new Vector2(EffectStripeWidth, EffectStripeTwist));
    			shaderContainingRenderer.material.SetTexture("_texStripe", TextureStripe);
    			// The inverse of the effect's own transform maps world positions into a frame
    			// centred on the sweep's midpoint and aligned with the car.
    			Matrix4x4 matrix = Matrix4x4.TRS(effectCenter, effectOrientation, Vector3.one).inverse;
                shaderContainingRenderer.material.SetMatrix("_worldToLocal", matrix);
            }
        }
    
        /// <summary>
        /// Linear blend: original·alpha + invisible·(1 - alpha). Example: a shadow value of 0.3,
        /// invisible 1 and alpha 0.25 give 0.075 + 0.75 = 0.825.
        /// </summary>
        private void UpdateFadeObjects(Dictionary<Renderer, FadeObject> lookupTable, float alpha)
        {
            foreach (var shaderContainingRenderer in lookupTable.Keys)
            {
                var fo = lookupTable[shaderContainingRenderer];
    			if (fo.FadeValueType == typeof(float))
    			{
                    shaderContainingRenderer.material.SetFloat(
                        fo.ShaderPropertyName,
                        (float)fo.FadeValueOriginal * alpha + (float)fo.FadeValueInvisible * (1.0f-alpha));
    			}
    			else if (fo.FadeValueType == typeof(Color))
    			{
                    shaderContainingRenderer.material.SetColor(
                        fo.ShaderPropertyName,
                        (Color)fo.FadeValueOriginal * alpha + (Color)fo.FadeValueInvisible * (1.0f-alpha));
    			}
            }
        }
    
        /// <summary>
        /// While progress is below 1 the particle follows the stripe. On the first frame at or past
        /// 1 it is stopped and positioned with progress 0 for that frame.
        /// </summary>
        private void UpdateParticleEffect(Effect particleEffect, Vector3 localOffset, float normailzedEffectDurationPlusStripeWidth)
        {
            Transform transform = particleEffect.transform;
    
            if (particleEffect.IsPlaying)
            {
    			float newProgress = 0f;
                if (EffectProgress < 1f)
                {
    				newProgress = EffectProgress;
    			}
                else
                {
                    particleEffect.Stop();
                }
                
                Vector3 localOffsetAdjusted = new Vector3(0f, 0f, GetEffectLocalPositionZOverProgress(newProgress)) + localOffset;
    			transform.position = EffectTargetTransform.position + this.GetEffectCenterOffset(EffectTargetTransform.rotation, localOffsetAdjusted);
    			// Direction +1 yields a 180° yaw and -1 yields 0°, so the particle faces the way
    			// the stripe travels relative to the car.
    			transform.rotation = Quaternion.Euler(0f, 90f + 90f * EffectDirection, 0f) * EffectTargetTransform.rotation;
            }
        }
    
        /// <summary>
        /// Maps progress 0…1 to a z offset from -L/2 to +L/2 around the centre. Direction -1
        /// reverses this. Example: L = 4, direction 1 gives -2 at progress 0, 0 at 0.5 and 2 at 1.
        /// </summary>
        private float GetEffectLocalPositionZOverProgress(float progress)
        {
            float effectLength = this.GetEffectLength();
            return (EffectDirection * effectLength * progress) - (EffectDirection * effectLength * 0.5f);
        }
    
    
        /// <summary>
        /// Abs keeps the length positive whatever the order of begin and end.
        /// </summary>
        private float GetEffectLength()
        {
            return Mathf.Abs(this.PositionBeginZ - this.PositionEndZ);
        }
    
        /// <summary>
        /// The midpoint of begin and end z, rotated into the car's orientation. Example: begin -2
        /// and end 3 give a local z of 0.5.
        /// </summary>
        private Vector3 GetEffectCenterOffset(Quaternion effectOrientation)
        {
            return effectOrientation * new Vector3(0f, 0f, (this.PositionBeginZ + this.PositionEndZ) / 2f);
        }
    
        /// <summary>
        /// The same midpoint plus a local offset, with both rotated together so particle offsets
        /// follow the car's orientation.
        /// </summary>
        private Vector3 GetEffectCenterOffset(Quaternion effectOrientation, Vector3 localOffset)
        {
            return effectOrientation * (new Vector3(0f, 0f, (this.PositionBeginZ + this.PositionEndZ) / 2f) + localOffset);
        }
    
    
    
    
    
        /// <summary>
        /// Unloads the stripe texture on every call. Shaders and fade values are put back only when
        /// asked; with alpha 1 the blend yields each original value. The recovery tables are not
        /// cleared here.
        /// </summary>
        private void CleanUp(bool shouldRestoreMaterials)
        {
            Resources.UnloadAsset(TextureStripe);
            if (shouldRestoreMaterials)
            {
                RestoreShaders(RecoveryLookupTableBefore);
                RestoreShaders(RecoveryLookupTableAfter);
                UpdateFadeObjects(LookupTableObjectsToFadeOut, 1f);
                UpdateFadeObjects(LookupTableObjectsToFadeIn, 1f);
            }
    
            LookupTableObjectsToFadeIn = null;
            LookupTableObjectsToFadeOut = null;
        }
    
        /// <summary>
        /// Looks at the main body, every car part and every wheel. Each renderer found passes
        /// through SaveAndReplaceShader, which skips shaders that have no upgrade variant.
        /// </summary>
        private Dictionary<Renderer, Shader> ReplaceShadersAndReturnRecoveryLookupTable(CarView target)
        {
    
            var lookupTable = new Dictionary<Renderer, Shader>();
    
            Renderer renderer;
            // Replace body shader.
            if (target.MainBody != null)
            {
                renderer = target.MainBody.GetComponent<Renderer>();
                if (renderer)
                {
                    SaveAndReplaceShader(renderer, lookupTable);
                }
            }
    
            // Replace unique car parts shader.
            foreach (CarPart part in target.CarParts)
            {
                renderer = part.GetComponent<Renderer>();
                if (renderer)
                {
                    SaveAndReplaceShader(renderer, lookupTable);
                }
            }
    
            // Replace wheel shader.
            foreach (CarWheel wheel in target.CarWheels)
            {
                renderer = wheel.GetComponent<Renderer>();
                if (renderer)
                {
                    SaveAndReplaceShader(renderer, lookupTable);
                }
            }
    
            // Return shaders.
            return lookupTable;
    
        }
    
        private void SaveAndReplaceShader(Renderer renderer, Dictionary<Renderer, Shader> recoveryLookupTable)
        {
    		Shader replacementShader;
    		// The match is on the shader's name, not the instance. Dictionary.Add throws if the
    		// same renderer is reached twice, for example by the body and a part.
    		if (ShaderToReplaceTable.TryGetValue(renderer.material.shader.name, out replacementShader))
            {
    			recoveryLookupTable.Add(renderer, renderer.material.shader);
    			renderer.material.shader = replacementShader;
            }
        }
    
        /// <summary>
        /// Puts back the shader recorded for each renderer on that renderer's material instance.
        /// </summary>
        private void RestoreShaders(Dictionary<Renderer, Shader> recoveryLookupTable)
        {
            foreach (var renderer in recoveryLookupTable.Keys)
            {
                renderer.material.shader = recoveryLookupTable[renderer];
            }
        }
    
        /// <summary>
        /// The original and invisible values are boxed as object. FadeValueType picks the cast in
        /// UpdateFadeObjects, and types other than float and Color are skipped.
        /// </summary>
        private class FadeObject
        {
            public System.Type FadeValueType;
            public object FadeValueOriginal;
            public object FadeValueInvisible;
            public string ShaderPropertyName;
        }
    }
}
