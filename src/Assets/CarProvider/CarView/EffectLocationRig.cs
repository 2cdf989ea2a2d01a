/*
 * Keeps named child transforms of a car as anchor points for visual effects and tracks which
 * effects have been spawned at each anchor. Init must run before anything else: it gathers the
 * children, maps each EffectLocation value to the child with the same name, and creates an empty
 * effect list per location. Effects are loaded through the effect provider, then spawned by string
 * name (parsed to EffectId), parented to their anchor and registered, so later play, stop and
 * release calls can find them by id. Spawning the same name at the same location twice returns the
 * registered instance.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using Happy;
using Happy.EffectSystem;
using Zenject;
using Happy.Feedback_;
using Foundation;
using System.Linq;


namespace Crashers
{
    public class EffectLocationRig : MonoBehaviour
    {
        /// <summary>
        /// Loader id handed to the effect provider on every load request made by this rig.
        /// </summary>
        private const string LOADER_ID = "System://CarProvider";

        /// <summary>
        /// Replaced in FindPhysicalLocations during Init by a fresh list of the direct children, so
        /// inspector values do not survive Init.
        /// </summary>
        [SerializeField]
        private List<Transform> Locations;

        /// <summary>
        /// Each member name must equal the name of a direct child of this transform, because
        /// CreateEffectLocations looks children up with the value's ToString.
        /// </summary>
        public enum EffectLocation
        {
            Center,
            CrashPoint,
            Hood,
            Windshield,
            WindowLeft,
            WindowRight,
            Engine,
            WheelFrontRight,
            WheelFrontLeft,
            WheelBackRight,
            WheelBackLeft,
            Exhaust1,
            Exhaust2,
            Optional1,
            Optional2,
            Optional3,
            Body_Primary,
            Body_Secondary,
            Front,
            Back,
        }

        // Fixed (Modular Body) Effect Locations
        Dictionary<EffectLocation, Transform> EffectLocations;
        /// <summary>
        /// Holds one list per enum value, created up front so indexing by any location never misses
        /// a key.
        /// </summary>
        Dictionary<EffectLocation, List<Effect>> EffectsRegistered;
        List<EffectId> LoadedEffectIds;

        [Inject]
        private IEffectProvider EffectProvider;

        [Inject]
        private IAssetProvider AssetProvider;


        /// <summary>
        /// Both dictionaries are indexed directly by the spawn and lookup methods, so calling them
        /// before Init throws on a null dictionary.
        /// </summary>
        public void Init()
        {
            FindPhysicalLocations();
            CreateEffectLocations();
            SetupEffectsRegisteredDic();
            LoadedEffectIds = new List<EffectId>();
        }


        void FindPhysicalLocations()
        {
            Transform parent = transform;
            Locations = new List<Transform>();

            if (parent == null)
            {
                return;
            }

            // Iterating a Transform yields only its direct children, not deeper descendants.
            foreach (Transform child in parent)
            {
                Locations.Add(child);
            }
        }

        void CreateEffectLocations()
        {
            EffectLocations = new Dictionary<EffectLocation, Transform>();
            foreach (EffectLocation loc in Enum.GetValues(typeof(EffectLocation)))
            {
                Transform old = transform.Find(loc.ToString());
                // A missing child is logged and skipped, so that location has no entry: spawning
                // at it throws KeyNotFoundException, while GetLocationTransform returns null.
                if (old == null)
                {
                    Debug.LogError("Fixed effect-location '" + loc.ToString() + "'could not be found but is mandatory!");
                    continue;
                }
                EffectLocations.Add(loc, old);
            }
        }

        void SetupEffectsRegisteredDic()
        {
            EffectsRegistered = new Dictionary<EffectLocation, List<Effect>>();
            foreach (EffectLocation loc in Enum.GetValues(typeof(EffectLocation)))
            {
                EffectsRegistered[loc] = new List<Effect>();
            }
        }

        /// <summary>
        /// Stops every registered effect but keeps them registered, so they can be played again.
        /// </summary>
        public void ResetEffects()
        {
            foreach (List<Effect> effects in EffectsRegistered.Values)
            {
                foreach (Effect effect in effects)
                {
                    effect.Stop();
                }
            }
        }

        public void SpawnListOfEffectsAtLocation(List<EffectId> effectNames, EffectLocation location)
        {
            foreach (EffectId effectName in effectNames)
            {
                SpawnEffectAtLocation(effectName.ToString(), location);
            }
        }

        /// <summary>
        /// Loads all given ids in a single provider request and returns the task so callers can
        /// wait on it before spawning.
        /// </summary>
        public Task LoadEffectsForLocation(List<EffectId> effectIds)
        {
            Task EffectLoadingTask = EffectProvider.LoadEffect(effectIds.ToArray(), LOADER_ID);
            return EffectLoadingTask;
        }

        public void SpawnListOfEffectsAtLocation(Dictionary<EffectLocation, List<string>> effectsPerLocation)
        {
            foreach (EffectLocation location in effectsPerLocation.Keys)
            {
                foreach (string effectName in effectsPerLocation[location])
                {
                    SpawnEffectAtLocation(effectName, location);
                }
            }
        }

        /// Summary
        /// Only returns a list of the unique effect names for an instantiation of a given SpawnEffectAtLocation call to preload the given effects.
        /// Must be created for every car that should have visual effects!
        public List<EffectId> GetUniqueEffectList(Dictionary<EffectLocation, List<string>> effectsPerLocation)
        {
            // A list with Contains keeps first-seen order; for example {Hood: ["A","B"], Engine:
            // ["A"]} yields [A, B].
            var uniqueEffectNames = new List<string>();
            foreach (EffectLocation location in effectsPerLocation.Keys)
            {
                foreach (string effectName in effectsPerLocation[location])
                {
                    if (!uniqueEffectNames.Contains(effectName))
                    {
                        uniqueEffectNames.Add(effectName);
                    }
                }
            }

            var uniqueEffectList = new List<EffectId>();
            foreach (string effectName in uniqueEffectNames)
            {
                uniqueEffectList.Add(GetEffectId(effectName));
            }
            return uniqueEffectList;
        }

        private Task LoadEffectBundle(EffectId effectId)
        {
            return EffectProvider.LoadEffect(effectId, LOADER_ID);
        }

        public Effect SpawnEffectAtLocation(string effectName, EffectLocation location)
        {
            // Return if we already created the effect
            Effect existingEffect = GetEffectAtPos(effectName, location);
            // A new instance is requested from the provider only when none with this name is
            // registered at this location.
            if (existingEffect != null)
            {
                return existingEffect;
            }

            // Creating new effect with params
            EffectId effectId = GetEffectId(effectName);
            Effect effect = EffectProvider.GetEffect(effectId);
            // Parenting
            effect.transform.parent = EffectLocations[location];
            // Assigning parent keeps the world transform, so zeroing the local position afterwards
            // snaps the effect onto the anchor; rotation and scale keep their world values.
            effect.transform.localPosition = Vector3.zero;

            // Register created effect in hash for lookup
            RegisterEffectAtLocation(effect, location);
            return effect;
        }

        private EffectId GetEffectId(string effectName)
        {
            // Enum.Parse is case-sensitive and throws ArgumentException for a name that is not an
            // EffectId member; every string-based method here goes through this.
            EffectId effectId = (EffectId) Enum.Parse(typeof(EffectId), effectName);
            return effectId;
        }

        /// <summary>
        /// Plays only effects already registered at the location; nothing is spawned.
        /// </summary>
        public void PlayAllEffectsAtPosition(EffectLocation location)
        {
            foreach (Effect effect in EffectsRegistered[location])
            {
                effect.Play();
            }
        }

        public void PlayEffectAtLocation(string effectName, EffectLocation location)
        {
            EffectId effectId = GetEffectId(effectName);
            // Unlike GetEffectAtPos, a miss here logs a warning and the call then does nothing.
            Effect effect = GetEffectAtLocation(effectId, location);
            if (effect != null)
            {
                effect.Play();
            }
        }

        public void StopEffectAtLocation(string effectName, EffectLocation location)
        {
            EffectId effectId = GetEffectId(effectName);
            Effect effect = GetEffectAtLocation(effectId, location);
            if (effect != null)
            {
                effect.Stop();
            }
        }

        public void ReleaseEffectAtLocation(string effectName, EffectLocation location)
        {
            EffectId effectId = GetEffectId(effectName);
            Effect effect = GetEffectAtLocation(effectId, location);
            if (effect != null)
            {
                effect.Stop();
                // The effect is not removed from EffectsRegistered, so name lookups at this
                // location still find it.
                effect.Release();
            }
        }

        private Effect GetEffectAtLocation(EffectId effectId, EffectLocation location)
        {
            // Compares each effect's Name to the id with Equals and takes the first match.
            Effect effect = EffectsRegistered[location].Find(x => x.Name.Equals(effectId));

            if (effect == null)
            {
                Feedback.Warning("EffectLocatorRig", "Cannot find effect with name: " + effectId.ToString());
            }
            return effect;
        }

        private Effect GetEffectAtLocation(string effectName, EffectLocation location)
        {
            EffectId effectId = GetEffectId(effectName);
            Effect effect = EffectsRegistered[location].Find(x => x.Name.Equals(effectId));

            if (effect == null)
            {
                Feedback.Warning("EffectLocatorRig", "Cannot find effect with name: " + effectId.ToString());
            }
            return effect;
        }

        /// <summary>
        /// Both branches warn and do nothing if the effect was never spawned at this location.
        /// </summary>
        public void SetEffectAtLocationActivation(string effectName, bool effectActivation, EffectLocation location)
        {
            if (effectActivation)
            {
                PlayEffectAtLocation(effectName, location);
            }
            else
            {
                StopEffectAtLocation(effectName, location);
            }
        }

        /// <summary>
        /// Adds without a duplicate check; SpawnEffectAtLocation is what avoids double entries.
        /// </summary>
        public void RegisterEffectAtLocation(Effect effectObj, EffectLocation location)
        {
            EffectsRegistered[location].Add(effectObj);
        }

        /// <summary>
        /// Lookup without a warning, returning null when absent; SpawnEffectAtLocation uses it to
        /// detect existing effects.
        /// </summary>
        public Effect GetEffectAtPos(string effectName, EffectLocation location)
        {
            EffectId effectId = GetEffectId(effectName);
            Effect effect = EffectsRegistered[location].Find(x => x.Name.Equals(effectId));
            return effect;
        }

        public List<Transform> GetAllLocationTransforms()
        {
            // Only locations whose child was found during Init appear here.
            return EffectLocations.Values.ToList();
        }

        /// <summary>
        /// TryGetValue leaves position null for a location that was missing at Init, so this
        /// returns null instead of throwing.
        /// </summary>
        public Transform GetLocationTransform(EffectLocation locationId)
        {
            Transform position = null;
            EffectLocations.TryGetValue(locationId, out position);
            return position;
        }

        /// <summary>
        /// Returns early when Init never ran; null entries are logged and skipped, and the lists
        /// are not cleared afterwards.
        /// </summary>
        public void ReleaseEverthing()
        {
            if (EffectsRegistered == null)
            {
                return;
            }

            foreach (EffectLocation location in EffectsRegistered.Keys)
            {
                for (int i = 0; i < EffectsRegistered[location].Count; i++)
                {
                    if (EffectsRegistered[location][i] == null)
                    {
                        Feedback.Log("Effect", "{0} is already released!", this);
                        continue;
                    }
                    EffectsRegistered[location][i].Release();
                }
            }
        }
    }
}
