using System;
using System.Collections;
using System.Collections.Generic;
using Foundation;
using UnityEngine;

namespace Crashers.AssetProviderSystem
{
    /// <summary>
    /// Loads assets by id for a loader id (the owner), keeps them until that owner unloads them.
    /// </summary>
    public interface IAssetLoader : IDisposable
    {
        event Action<GameObject, string, string> OnAssetLoaded;
        event Action<GameObject, string, string> OnBeforeAssetUnloaded;

        void RegisterLoadedAsset(RootObject rootObject);
        Task LoadAssetsAsync(List<string> assetIdList, string loaderId, int MainThreadSleepTime = 0);
        Task LoadAssetAsync(string assetId, string loaderId, int MainThreadSleepTime = 0);
        void UnloadAssetsByLoaderId(string loaderId);
        GameObject GetPreLoadedAsset(string assetId);
        IEnumerator WaitForRegister(string assetId);
        void TransferOwnership(string assetId, string oldLoaderId, string newLoaderId);
    }
}
