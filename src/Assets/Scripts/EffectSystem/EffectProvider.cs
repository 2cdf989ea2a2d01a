/*
 * Loads, instantiates and releases effect assets by EffectId through an injected IAssetProvider,
 * using dependency lists read from a metadata JSON file at construction. LoadEffect turns the
 * requested IDs into dependency lists and then awaits each asset load in sequence inside a
 * coroutine wrapped as a Task. GetEffect expects the asset to be loadable by name and hands the
 * new Effect back to this provider through ActivateEffect. Loads are grouped by loaderId so that
 * UnloadEffects can drop them together, while ReleaseEffect returns single instances. Priority
 * starts at Medium and is compared against each EffectReference's own priority.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using Object = UnityEngine.Object;
using Happy.EffectSystem.Internal;
using Foundation;
using Crashers;


namespace Happy.EffectSystem
{
    public class EffectProvider : IEffectProvider
    {
        public const string FILE_PATH_META = "Assets/Resources/HappyEffects/_HappyMeta.json";

        private IAssetProvider AssetProvider;

        public EffectProvider(IAssetProvider assetProvider)
        {
            AssetProvider = assetProvider;
            MetaData = new EffectMetaData(FILE_PATH_META);

            SetupEffectPriority();
        }

        public EffectMetaData MetaData
        {
            get; private set;
        }


        public EffectPriority Priority { get; set; } 
        
        private void SetupEffectPriority()
        {
            Priority = EffectPriority.Medium;
        }

        /// <summary>
        /// Only the IDs returned by ListDependencies are loaded, not effectId separately, so the
        /// metadata decides what the Task waits for.
        /// </summary>
        public Task LoadEffect(EffectId effectId, string loaderId)
        {
            if (effectId == EffectId.None)
            {
                throw new ArgumentOutOfRangeException("Can not load empty Effect!");
            }

            EffectId[] effectDependencys = MetaData.ListDependencies(effectId); //list dependencies
            return Task.StartCoroutineAsTask(Co_LoadEffect(effectDependencys, loaderId));
        }

        public Task LoadEffect(EffectId[] effectIdList, string loaderId)
        {
            EffectId[] effectsToLoad = ResolveDependenciesToList(effectIdList);
            return Task.StartCoroutineAsTask(Co_LoadEffect(effectsToLoad, loaderId));
        }

        /// <summary>
        /// Concatenates the dependency lists of every requested ID in input order. For example, if
        /// A lists [X, Y], B lists nothing and C lists [Z], the result is [X, Y, Z]. Duplicates are
        /// kept, so an ID shared by two lists is requested twice.
        /// </summary>
        private EffectId[] ResolveDependenciesToList(EffectId[] effectIdList)
        {
            List<EffectId[]> listOfMetaDependencies = new List<EffectId[]>();
            // The first pass only counts, so the result array can be sized exactly before any
            // copying; IDs with null or empty lists add nothing.
            int j = 0;
            for (int i = 0; i < effectIdList.Length; i++)
            {
                EffectId[] ite = MetaData.ListDependencies(effectIdList[i]);//list dependencies

                if (ite != null && ite.Length > 0)
                {
                    listOfMetaDependencies.Add(ite);
                    j += ite.Length;
                }
            }


            EffectId[] effectsToLoad = new EffectId[j];

            if (effectsToLoad.Length > 0)
            {
                int k = 0;
                for (int l = 0; l < listOfMetaDependencies.Count; l++)
                {
                    EffectId[] ite = listOfMetaDependencies[l];
                    for (int m = 0; m < ite.Length; m++)
                    {
                        effectsToLoad[k] = ite[m];
                        k++;
                    }
                }

                return effectsToLoad;
            }

            // Reached when every list was null or empty, including an empty input array.
            return new EffectId[0];//empty effectList
        }

        /// <summary>
        /// Loads run one after another, and each must finish before the next starts. loaderId is
        /// passed to every load so that UnloadEffects(loaderId) can remove the whole group later.
        /// </summary>
        private IEnumerator Co_LoadEffect(EffectId[] effectsToLoad, string loaderId)
        {
            foreach (EffectId name in effectsToLoad)
            {
                string assetId = EffectGenerics.GetEffectNameString(name);
                yield return AssetProvider.LoadAssetAsync(assetId, loaderId, 0).WaitInCoroutine();
            }
            yield return null;
        }

        /// <summary>
        /// Callers must load the effect first; EffectReference also waits for WaitForRegister
        /// before calling this. The instance is tagged with its ID and activated with this
        /// provider.
        /// </summary>
        public Effect GetEffect(EffectId effectName)
        {
            if (effectName == EffectId.None)
            {
                throw new ArgumentOutOfRangeException("Can not get an empty effect!");
            }

            Effect objAsEffect = InstanciateEffect(effectName);
            SetupEffect(effectName, objAsEffect);

            return objAsEffect;
        }

        private Effect InstanciateEffect(EffectId effectName)
        {
            string effectNameString = EffectGenerics.GetEffectNameString(effectName);

            // typeof(EffectProvider) is the owner key, and ReleaseEffect passes the same key back
            // to Release.
            Effect objAsEffect = AssetProvider.Instantiate(effectNameString, typeof(EffectProvider)).GetComponent<Effect>();
            return objAsEffect;
        }

        private void SetupEffect(EffectId effectName, Effect effect)
        {
            effect.Name = effectName;
            effect.ActivateEffect(this);
        }


        /// <summary>
        /// Stops the effect before its GameObject goes back to the asset provider.
        /// </summary>
        public void ReleaseEffect(Effect effect)
        {
            effect.Stop();
            AssetProvider.Release(effect.gameObject, typeof(EffectProvider));
        }

        public void UnloadEffects(string loaderId)
        {
            AssetProvider.UnloadByLoaderId(loaderId);
        }

        public IEnumerator WaitForRegister(EffectId effectName)
        {
            yield return AssetProvider.AssetLoader.WaitForRegister(effectName.ToString());
        }
    }
}
