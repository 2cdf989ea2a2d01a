using System;
using System.Collections.Generic;
using UnityEngine;
using Crashers.AssetProviderSystem;
using System.Collections;


namespace Crashers
{

    /// <summary>
    /// Assets are loaded in groups keyed by loader id, and unloading by that id releases the whole
    /// group.
    /// </summary>
    public interface IAssetProvider
    {
        IAssetLoader AssetLoader { get; }

        /// <summary>
        /// This returns an IEnumerator to be stepped as a Unity coroutine rather than completing in
        /// one call.
        /// </summary>
        IEnumerator Initialize(string bundleUrl);

        /// <summary>
        /// This functions instantiates a GameObject instance from
        /// a downloaded resource bundle
        /// </summary>
        /// <param name="assetId"> the name of the GameObject</param>
        /// <param name="ownerClass"> the type referencing the instantiated object</param>
        GameObject Instantiate(string assetId , Type ownerClass);

        /// <summary>
        /// This functions instantiates a list of GameObjects from
        /// a downloaded resource bundle
        /// </summary>
        /// <param name="assetList"> the names of the GameObjects</param>
        /// <param name="ownerClass"> the type referencing the instantiated objects</param>
        List<GameObject> Instantiate(List<string> assetList, Type ownerClass);

        /// <summary>
        /// This functions releases an instantiates GameObject from
        /// a downloaded resource bundle
        /// </summary>
        void Release(GameObject gameObject , Type ownerClass);

        /// <summary>
        /// This functions releases a list of instantiates GameObjects from
        /// a downloaded resource bundle
        /// </summary>
        void Release(List<GameObject> gameObjectList, Type ownerClass);

        /// <summary>
        /// This functions loads all the assets in the list of id given and returns a list of task objects
        /// You dont have to wait for this function to complete before using an asset because the Asset
        /// Loader handles all that for you.
        /// </summary>
        Foundation.Task LoadAssetsAsync(List<string> assetList, string loaderId, int MainThreadSleepTime = 0);

        /// <summary>
        /// This functions loads an asset to memory.
        /// You dont have to wait for this function to complete before using an asset because the Asset
        /// Loader handles all that for you.
        /// </summary>
        Foundation.Task LoadAssetAsync(string asset, string loaderId, int MainThreadSleepTime = 0);

        /// <summary>
        /// This functions loads an asset bundle in the external Assets folder.
        /// This should only be the Car bundles.
        /// </summary> 
        Foundation.Task LoadExternalAssetBundleAsync(string bundleName, string loaderId);

        /// <summary>
        /// This functions loads all asset bundle in the external Assets folder.
        /// This should only be the Car bundles.
        /// </summary>
        Foundation.Task LoadAllAvailableExternalAssetBundleAsync(string laoderId);

        /// <summary>
        /// This functions Unloads all the asset under a loaderId
        /// The loaderId is the string that references all the Assets under which the function loaded asset
        /// As a primary rule always state the loaderId as the class name in which you want to load
        /// the assets Ie. Loadscreen is given to all asset under LoadScreen 
        /// </summary>
        void UnloadByLoaderId(string loaderId);

        /// <summary>
        /// This functions Unloads all the asset under a list of loaderIds
        /// The loaderId is the string that references all the Assets under which the function loaded asset
        /// As a primary rule always state the loaderId as the class name in which you want to load
        /// the assets Ie. Loadscreen is given to all asset under LoadScreen 
        /// </summary>
        void UnloadByLoaderIds(List<string> loaderIds);

        /// <summary>
        /// Dispose is declared directly rather than through IDisposable, so a using statement
        /// cannot call it.
        /// </summary>
        void Dispose();

        /// <summary>
        /// This moves an asset from oldLoaderId's group to newLoaderId's, which decides which
        /// UnloadByLoaderId call releases it.
        /// </summary>
        void TransferOwnership(string assetId, string oldLoaderId, string newLoaderId);
    }
}
