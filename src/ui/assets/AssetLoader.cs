/*
 * Loads scenes additively as assets, either from the build or from remote asset bundles. It tracks
 * which loader ids hold each scene, so a scene's root is destroyed only when its last holder
 * releases it. A loaded scene's root object registers itself through RegisterLoadedAsset, which
 * fills LoadedAssets. Each load then records its loader id in CreatedAssets and raises
 * OnAssetLoaded. LoadingAssets keeps a scene from being loaded twice while one load is in flight.
 * For bundles, Co_Initialize must run first to fill AvailableBundles with each bundle's version
 * before the cached loaders can find any bundle.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Foundation;
using Happy.Feedback_;
using UnityEngine.SceneManagement;
using UnityEngine;

namespace Crashers.AssetProviderSystem
{
    /// <summary>
    /// Class to create a list of aassets
    /// </summary>
    public class AssetLoader : IDisposable, IAssetLoader, IAssetLoaderExternal
    {
        private const string LOG_TAG = "AssetLoader";

        public AssetLoader()
        {
            this.AvailableBundles = new Dictionary<string, int>();
            this.LoadedAssets = new Dictionary<string, GameObject>();
            this.CreatedAssets = new Dictionary<string, List<string>>();

            Feedback.Log(LOG_TAG, "Creating AssetLoader");
        }

        /// <summary>
        /// Root object of each registered scene, keyed by the name of the object that carried the
        /// RootObject. Lookups by assetId succeed only if that name equals the scene name.
        /// </summary>
        private Dictionary<string, GameObject> LoadedAssets;
        /// <summary>
        /// For each asset, the loader ids that currently hold it. An asset stays loaded while its
        /// list is not empty.
        /// </summary>
        private Dictionary<string, List<string>> CreatedAssets;
        /// <summary>
        /// Asset ids whose scene load has started but not finished. Concurrent requests for one of
        /// these wait instead of starting a second load.
        /// </summary>
        private HashSet<string> LoadingAssets = new HashSet<string>();

        private string BundleUrlRoot;
        private string BundleUrl;
        /// <summary>
        /// Maps each bundle name to the integer read from its .version file; filled by
        /// Co_Initialize.
        /// </summary>
        private Dictionary<string, int> AvailableBundles;

        #region EVENTS       
        /// <summary>
        /// Both events start with an empty handler, so they can be invoked without a null check.
        /// </summary>
        public event Action<GameObject, string, string> OnAssetLoaded = (gameObject, assetId, loaderId) => { };
        public event Action<GameObject, string, string> OnBeforeAssetUnloaded = (gameObject, assetId, loaderId) => { };

        #endregion

        /// <summary>
        /// Call this to register an canonical asset. This means the asset must be part of the build (using an script) AND the gameobject name must be equal to the filename. this method is for internal usage only
        /// </summary>
        /// <param name="rootObject"></param>
        public void RegisterLoadedAsset(RootObject rootObject)
        {
            // A second registration under the same name is only logged, and the first root stays
            // registered.
            if (!LoadedAssets.ContainsKey(rootObject.gameObject.name))
            {
                LoadedAssets.Add(rootObject.gameObject.name, rootObject.RootTarget);
                // Only the RootObject component is destroyed; its RootTarget, stored above, stays
                // alive.
                GameObject.Destroy(rootObject);
            }
            else
            {
                Feedback.Log(LOG_TAG, "Try to load already loaded asset: " + rootObject.gameObject.name);
            }
        }

        /// <summary>
        /// asynchronously loads a list of assets
        /// </summary>
        /// <param name="assetIdList"></param>
        /// <returns></returns>
        public Task LoadAssetsAsync(List<string> assetIdList, string loaderId, int MainThreadSleepTime = 0)
        {
            Task t = new Task(this.Co_LoadAssetsAsync(assetIdList, loaderId, MainThreadSleepTime), TaskStrategy.Coroutine);
            t.Start();
            return t;
        }

        private IEnumerator Co_LoadAssetsAsync(List<string> assetIdList, string loaderId, int MainThreadSleepTime = 0)
        {
            // Every load is started before any is awaited, so the loads run side by side. Waiting
            // in list order then ends when the slowest load finishes.
            List<Task> subTasks = new List<Task>();
            foreach (var assetId in assetIdList)
            {
                subTasks.Add(this.LoadAssetAsync(assetId, loaderId, MainThreadSleepTime));
            }

            foreach (var task in subTasks)
            {
                yield return task;
            }
        }

        /// <summary>
        /// Asynchronously loads an asset.
        /// </summary>
        /// <param name="assetId">filename</param>
        /// <returns>A task to wait for</returns>
        public Task LoadAssetAsync(string assetId, string loaderId, int MainThreadSleepTime = 0)
        {
            Task t = Task.StartCoroutineAsTask(this.Co_LoadAssetAsync(assetId, loaderId, MainThreadSleepTime), "AssetLoader.Co_LoadAssetAsync");
            return t;
        }

        private IEnumerator Co_LoadAssetAsync(string assetId, string loaderId, int MainThreadSleepTime = 0)
        {
            AsyncOperation opp = null;
            // When the asset is already registered, nothing is loaded, but the loader id is still
            // recorded below as another holder.
            if (LoadedAssets.ContainsKey(assetId))
            {
                Feedback.Log(LOG_TAG, "{0} is already loaded", assetId);
            }
            else if (LoadingAssets.Contains(assetId))
            {
                // Another caller is loading this scene, so this polls once per frame until that
                // load is done. It then falls through to record this loader as a holder too.
                while (LoadingAssets.Contains(assetId))
                {
                    yield return null;
                }
            }
            else
            {
                LoadingAssets.Add(assetId);
                opp = SceneManager.LoadSceneAsync(assetId, LoadSceneMode.Additive);
                // With a positive sleep time, the main thread is blocked for that many
                // milliseconds each frame until progress reaches 1.
                if (opp != null && MainThreadSleepTime > 0)
                {
                    while (opp.progress < 1)
                    {
                        Thread.Sleep(MainThreadSleepTime);
                        yield return null;
                    }
                }
                yield return opp;
                LoadingAssets.Remove(assetId);
            }

            // Both steps need the scene's root object to be registered by now. GetPreLoadedAsset
            // throws if it is not, for example when the root object's name differs from the scene
            // name.
            RegisterCreatedAsset(assetId, loaderId);
            OnAssetLoaded(GetPreLoadedAsset(assetId), assetId, loaderId);
        }

        /// <summary>
        /// Unloads all assets loaded by the given LoaderId.
        /// </summary>
        /// <param name="loaderId">Loader identifier.</param>
        public void UnloadAssetsByLoaderId(string loaderId)
        {
            // Ids are collected first because the second loop removes entries from CreatedAssets,
            // which must not happen while that dictionary is being enumerated.
            var targetAssets = new List<string>();
            foreach (var asset in CreatedAssets)
            {
                if (asset.Value.Contains(loaderId))
                {
                    targetAssets.Add(asset.Key);
                }
            }

            if (targetAssets.Count == 0)
            {
                Feedback.Info(LOG_TAG, string.Format("Could not find any asset loaded by ID '{0}'", loaderId));
                return;
            }

            foreach (var assetId in targetAssets)
            {
                // Example: an asset held by "menu" and "race" loses "race" here and stays loaded.
                // Only when its list becomes empty is it destroyed.
                CreatedAssets[assetId].Remove(loaderId);
                if (CreatedAssets[assetId].Count == 0)
                {
                    // Listeners are notified before the root is destroyed, so they still receive a
                    // live object.
                    OnBeforeAssetUnloaded(LoadedAssets[assetId], assetId, loaderId);
                    CreatedAssets.Remove(assetId);
                    UnityEngine.GameObject.Destroy(LoadedAssets[assetId]);
                    LoadedAssets.Remove(assetId);
                    // For this one id, the root object is destroyed but the scene itself is left
                    // loaded.
                    if (assetId != "CarPresentation3d")
                    {
                        SceneManager.UnloadScene(assetId);
                    }
                }
            }
        }

        /// <summary>
        /// Adds the loader id without duplicates, so repeated loads by one loader are released by a
        /// single unload.
        /// </summary>
        private void RegisterCreatedAsset(string assetId, string loaderId)
        {
            if (CreatedAssets.ContainsKey(assetId))
            {
                if (!CreatedAssets[assetId].Contains(loaderId))
                {
                    CreatedAssets[assetId].Add(loaderId);
                }
            }
            else
            {
                CreatedAssets.Add(assetId, new List<string>() { loaderId });
            }
        }

        /// <summary>
        /// Throws instead of returning null when the asset's root has not registered.
        /// </summary>
        public GameObject GetPreLoadedAsset(string assetId)
        {
            if (!LoadedAssets.ContainsKey(assetId))
            {
                throw new Exception("Requested asset '" + assetId + "' is not loaded! Maybe you forgot to add the root script, or you didnt name your root Object like the scene ? Have you added the scene to the list?");
            }
            return LoadedAssets[assetId];
        }

        /// <summary>
        /// Yields each frame until the asset's root has registered, and never ends if it never
        /// registers.
        /// </summary>
        public IEnumerator WaitForRegister(string assetId)
        {
            while (!LoadedAssets.ContainsKey(assetId))
            {
                yield return null;
            }
        }

        /// <summary>
        /// Throws on the first asset that is not registered, and the results gathered before it are
        /// discarded.
        /// </summary>
        public List<GameObject> GetPreLoadedAssets(List<string> assetIdList)
        {
            List<GameObject> resultList = new List<GameObject>();

            foreach (string assetId in assetIdList)
            {
                resultList.Add(GetPreLoadedAsset(assetId));
            }
            return resultList;
        }

        /// <summary>
        /// Destroys every registered root and empties the holder lists. It unloads no scenes and
        /// raises no OnBeforeAssetUnloaded, and it leaves LoadingAssets and AvailableBundles as
        /// they are.
        /// </summary>
        public void Dispose()
        {
            var toDestroy = new List<GameObject>();
            foreach (var loadedAsset in LoadedAssets)
            {
                toDestroy.Add(loadedAsset.Value);
            }
            for (int i = 0; i < toDestroy.Count; i++)
            {
                GameObject.Destroy(toDestroy[i]);
            }
            LoadedAssets.Clear();
            CreatedAssets.Clear();
        }

        /// <summary>
        /// Moves a hold from one loader to another without loading or unloading anything. If the
        /// new loader already holds the asset, the old hold is simply dropped, leaving one holder
        /// fewer.
        /// </summary>
        public void TransferOwnership(string assetId, string oldLoaderId, string newLoaderId)
        {
            if (!CreatedAssets.ContainsKey(assetId))
            {
                throw new System.ArgumentOutOfRangeException(string.Format("Cannot transfer Asset with id: {0}. It´s is not loaded", assetId));
            }

            List<string> loaderIdList = CreatedAssets[assetId];

            if (!loaderIdList.Contains(oldLoaderId))
            {
                throw new System.ArgumentOutOfRangeException(string.Format("Cannot transfer Asset with id: {0}. from: {1}  to {2}. It´s is not loaded by {1}", assetId, oldLoaderId, newLoaderId));
            }

            loaderIdList.Remove(oldLoaderId);

            if (!loaderIdList.Contains(newLoaderId))
            {
                loaderIdList.Add(newLoaderId);
            }
        }

        #region EXTERNAL ASSET LOADING

        /// <summary>
        /// Builds a new list on each read.
        /// </summary>
        public List<string> AvailableBundleNames { get { return AvailableBundles.Keys.ToList(); } }

        public IEnumerator Co_Initialize(string bundleUrl)
        {
            this.BundleUrl = bundleUrl;
            // Keeps everything up to and including the last slash, so "a/b/root" becomes "a/b/".
            // Bundle and version files are fetched relative to this root.
            this.BundleUrlRoot = bundleUrl.Remove(bundleUrl.LastIndexOf('/') + 1);

            // Clearing first lets initialization run again; without it, the Add in
            // Co_GetBundleVersion would throw for a bundle seen before.
            this.AvailableBundles.Clear();

            Feedback.Log(LOG_TAG, "Initializing and receiving available assets to download...");

            using (var www = new WWW(this.BundleUrl))
            {
                yield return www;

                if (www.error != null)
                    throw new System.Exception("WWW download had an error:" + www.error);

                var rootBundle = www.assetBundle;
                // The root bundle must contain a manifest, and only the first one found is used. A
                // bundle without one fails at the index.
                var assetBundleManifests = rootBundle.LoadAllAssets(typeof(AssetBundleManifest));
                var assetBundlesToLoad = (assetBundleManifests[0] as AssetBundleManifest).GetAllAssetBundles();

                foreach (var assetBundle in assetBundlesToLoad)
                {
                    // Versions are fetched one at a time, each finishing before the next starts.
                    yield return TaskManager.StartRoutine(this.Co_GetBundleVersion(assetBundle), string.Empty);
                }

                // Unload(false) frees the bundle but keeps any objects already loaded from it.
                rootBundle.Unload(false);
            }

            Feedback.Log(LOG_TAG, "Initializing done!");
        }

        private IEnumerator Co_GetBundleVersion(string bundleName)
        {
            using (var www = new WWW(string.Concat(this.BundleUrlRoot, bundleName, ".version")))
            {
                yield return www;

                // check if the bundle asset was found
                if (www.error != null)
                    throw new System.Exception(string.Format("Could not receive version file for asset bundle '{0}'. {1}", bundleName, www.error));

                // The version file must contain only an integer, or int.Parse throws. This number
                // becomes the cache version used in Co_LoadExternalSceneBundleCached.
                int version = int.Parse(www.text);
                Feedback.Log(LOG_TAG, string.Format("ExternalAssetLoader: Receiving bundle version for '{0}'. (Version: {1})", bundleName, version));
                AvailableBundles.Add(bundleName, version);
            }
        }

        /// <summary>
        /// Loads the bundles one after another, and stops at the first bundle that throws.
        /// </summary>
        public IEnumerator Co_LoadAllExternalSceneBundlesCached(string loaderId)
        {
            foreach (var bundleToLoadEntry in AvailableBundles)
            {
                yield return TaskManager.StartRoutine(this.Co_LoadExternalSceneBundleCached(bundleToLoadEntry.Key, loaderId), string.Empty);
            }
        }

        public IEnumerator Co_LoadExternalSceneBundleCached(string bundleName, string loaderId)
        {
            if (!AvailableBundles.ContainsKey(bundleName))
                throw new System.Exception(string.Format("Failed to load bundle with name '{0}'!", bundleName));

            // Wait for the Caching system to be ready
            while (!Caching.ready)
                yield return null;

            // Download the asset bundle


            using (var www = WWW.LoadFromCacheOrDownload(string.Concat(this.BundleUrlRoot, bundleName), AvailableBundles[bundleName]))
            {
                // LoadFromCacheOrDownload reuses a cached copy for the same URL and version.
                // Raising the number in the .version file therefore forces a fresh download.
                yield return www;

                // check if the bundle asset was found
                if (www.error != null)
                    throw new System.Exception(string.Format("Could not download asset bundle '{0}' (Version: {1}. {2}", bundleName, AvailableBundles[bundleName], www.error));

                // Load contents of the asset bundle
                var loadedBundle = www.assetBundle;

                // Each scene in the bundle is loaded additively and registered just like a
                // built-in scene. Its root object must also carry the scene's name.
                string[] scenes = loadedBundle.GetAllScenePaths();
                foreach (string scene in scenes)
                {
                    string level = GetSceneNameFromPath(scene);
                    Feedback.Log(LOG_TAG, string.Format("Loading scene '{0}' from external asset bundle '{1}' (Version: {2}).", level, bundleName, AvailableBundles[bundleName]));

                    yield return SceneManager.LoadSceneAsync(level, LoadSceneMode.Additive);
                    RegisterCreatedAsset(level, loaderId);
                    OnAssetLoaded(GetPreLoadedAsset(level), level, loaderId);
                } 

                // The bundle is unloaded only after all of its scenes are in, and the loaded scene
                // objects stay.
                loadedBundle.Unload(false);
            }
        }

        private string GetSceneNameFromPath(string scenePath)
        {
            // Expects the path to end in ".unity". For example, "Assets/Levels/Track1.unity"
            // becomes "Assets/Levels/Track1", and the last segment "Track1" is returned.
            scenePath = scenePath.Remove(scenePath.Length - ".unity".Length);
            var split = scenePath.Split('/');
            return split[split.Length - 1];
        }

        #endregion
    }
}
