/*
 * Hands out GameObjects for asset ids on behalf of owner types, using an asset loader for loading
 * and a pool manager for copies. The constructor subscribes to two loader events. When an asset
 * loads, a pool is created for prefabs that carry a PoolableGameObject and an AssetLoadedMsg is
 * published. Before an asset unloads, its pool is destroyed, or an AssetUnloadedMsg is published
 * if it has no PoolableGameObject. Instantiate returns a pooled clone for poolable prefabs; for
 * other prefabs it activates and returns the loaded object itself and records the owner. Release
 * reverses this and deactivates a shared object once its last owner is gone.
 */
#define FEEDBACK_WARNING_ENABLED
#define FEEDBACK_LOG_ENABLED

using System;
using System.Collections;
using System.Collections.Generic;
using Foundation;
using Happy.Feedback_;
using Happy.Messages;
using Happy.PoolingSystem;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Crashers.AssetProviderSystem
{
	public class AssetProvider:IDisposable,IAssetProvider
	{
		private const string LOG_TAG = "AssetProvider";


		#region attributes

		private IAssetLoaderExternal ExternalAssetLoader;
		private Happy.PoolingSystem.IPoolManager PoolManager;

		private IHappyMessengerHub MessengerHub;

		/// <summary>
		/// Maps each non-poolable object to the owner types that hold it, with one entry per
		/// Instantiate call, so an owner that instantiates twice must release twice. Keys stay in
		/// the map after their list empties, and a later Instantiate adds to the same list.
		/// </summary>
		private Dictionary<GameObject,List<Type>> SingleInstanceReferences = new Dictionary<GameObject, List<Type>>();

		public IAssetLoader AssetLoader { get; private set; }
		#endregion


		#region Interface
		public AssetProvider(IAssetLoader assetLoader, IAssetLoaderExternal externalAssetLoader, Happy.PoolingSystem.IPoolManager poolManager, IHappyMessengerHub messengerHub)
		{
			AssetLoader = assetLoader;
			ExternalAssetLoader = externalAssetLoader;
			PoolManager = poolManager;
			MessengerHub = messengerHub;

			// InstantiateFromPool asks for the pool without checking HasPool, so it depends on
			// HandleAssetLoadedMessage having created the pool when the asset was loaded.
			AssetLoader.OnAssetLoaded += HandleAssetLoadedMessage;
			AssetLoader.OnBeforeAssetUnloaded += HandleOnBeforeAssetUnloaded;
		}

		/// <summary>
		/// Yields null once and ignores bundleUrl, so when run as a coroutine it finishes on its
		/// next step.
		/// </summary>
		public IEnumerator Initialize(string bundleUrl)
		{
			yield return null;
		}

		private void HandleAssetLoadedMessage(GameObject gameObject, string assetId, string loaderId)
		{
			PoolableGameObject poolableMonoBehaviour = gameObject.GetComponent<PoolableGameObject>();
			// The HasPool check stops a second pool from being created when the same poolable
			// prefab is reported as loaded again.
			if (poolableMonoBehaviour != null && !PoolManager.HasPool(poolableMonoBehaviour))
			{
				PoolManager.CreatePool(poolableMonoBehaviour);
			}

			MessengerHub.Publish(new AssetLoadedMsg(this, gameObject, assetId, loaderId));
		}

		private void HandleOnBeforeAssetUnloaded(GameObject gameObjectToUnload, string assetId, string loaderId)
		{
			// Poolable assets only lose their pool here and publish no AssetUnloadedMsg; only
			// non-poolable assets are announced on the messenger hub.
			if (IsPoolable(gameObjectToUnload))
			{
				PoolableGameObject monoBehaviourToClear = gameObjectToUnload.GetComponent<PoolableGameObject>();

				if (PoolManager.HasPool(monoBehaviourToClear))
				{
					IPool pool = PoolManager.GetPool(monoBehaviourToClear);
					PoolManager.DestroyPool(pool);
				}
			}
			else
			{
				MessengerHub.Publish(new AssetUnloadedMsg(this, gameObjectToUnload, assetId, loaderId));
			}
		}

		public GameObject Instantiate(string assetId, Type ownerClass)
		{
			// The non-poolable branch returns this loaded object itself and not a copy, so every
			// owner shares one instance.
			GameObject prefab = AssetLoader.GetPreLoadedAsset(assetId).gameObject;

			if (IsPoolable(prefab))
			{
				return InstantiateFromPool(prefab, ownerClass);
			}
			else
			{
				Feedback.Log(LOG_TAG, "Returning singleton instance of " + prefab.name);

				// Reference single instances for every owner.
				// This enables us to release single instances which will get set active(false) when all owners released the instance.
				if (!SingleInstanceReferences.ContainsKey(prefab))
				{
					SingleInstanceReferences.Add(prefab, new List<Type> {ownerClass});
				}
				else
				{
					SingleInstanceReferences[prefab].Add(ownerClass);
				}

				// Example: owners A and B each call Instantiate, so the list is [A, B]. When A
				// releases, the list is [B] and the object stays active. When B releases, the list
				// is empty and Release deactivates it.
				prefab.SetActive(true);

				return prefab;
			}
		}

		private bool IsPoolable(GameObject prefab)
		{
			return prefab.GetComponent<PoolableGameObject>() != null;
		}

		private GameObject InstantiateFromPool(GameObject prefab, Type ownerClass)
		{
			Feedback.Log(LOG_TAG, "Instantiating from pool: " + prefab.name);
			PoolableGameObject poolableGameObject = prefab.GetComponent<PoolableGameObject>();

			IPool pool = PoolManager.GetPool(poolableGameObject);
			MonoBehaviour monoBehaviourClone = pool.Instantiate<MonoBehaviour>(ownerClass);

			return monoBehaviourClone.gameObject;
		}

		/// <summary>
		/// Keeps the order of assetIdList. If a non-poolable id appears twice, the same object is
		/// returned twice and two owner entries are recorded.
		/// </summary>
		public List<GameObject> Instantiate(List<string> assetIdList, Type ownerClass)
		{
			List<GameObject> gameObjectList = new List<GameObject>();

			foreach (var assetId in assetIdList)
			{
				GameObject go = Instantiate(assetId, ownerClass);
				gameObjectList.Add(go);
			}

			return gameObjectList;
		}

		public void Release(GameObject gameObject, Type ownerClass)
		{
			Feedback.Log(LOG_TAG, "Releasing  " + gameObject.name);

			if (IsPoolable(gameObject))
			{
				PoolableGameObject poolableGameObject = gameObject.GetComponent<PoolableGameObject>();

				// If a poolable object has no pool, Release does nothing and gives no warning.
				if (PoolManager.HasPool(poolableGameObject))
				{
					IPool pool = PoolManager.GetPool(poolableGameObject);
					pool.Release(poolableGameObject);
				}
			}
			else
			{
				// Remove owner reference
				if (SingleInstanceReferences.ContainsKey(gameObject))
				{
					// List.Remove takes out one matching entry only, and it changes nothing if
					// this owner never instantiated the object. In that case the count is
					// unchanged and the object is not deactivated.
					SingleInstanceReferences[gameObject].Remove(ownerClass);
				}
				else
				{
					// An object that was never handed out by Instantiate is not touched; Release
					// only warns and returns.
					Feedback.Warning(LOG_TAG, "Cannot release " + gameObject.name + " since it is not referenced.");
					return;
				}

				// Deactivate once no owner references the instance anymore.
				if (SingleInstanceReferences[gameObject].Count == 0)
				{
					// A failing SetActive is logged and not rethrown, so Release(List) still goes
					// on with the remaining objects.
					try
					{
						gameObject.SetActive(false);
					}
					catch (Exception e)
					{
						Debug.LogError("AssetProvider Release(g, o) SetActive | " + gameObject.name + " "+ e.Message);
					}
				}
			}
		}

		public void Release(List<GameObject> gameObjectList, Type ownerClass)
		{
			foreach (GameObject gameObject in gameObjectList)
			{
				Release(gameObject, ownerClass);
			}
		}

		public Task LoadAssetsAsync(List<string> assetIdList, string loaderId, int MainThreadSleepTime = 0)
		{
			return AssetLoader.LoadAssetsAsync(assetIdList, loaderId, MainThreadSleepTime);
		}

		public Task LoadAssetAsync(string assetId, string loaderId, int MainThreadSleepTime = 0)
		{
			return AssetLoader.LoadAssetAsync(assetId, loaderId, MainThreadSleepTime);
		}

		public Task LoadExternalAssetBundleAsync(string bundleName, string loaderId)
		{
			// Wraps the external loader's coroutine in a Task so callers can wait on it like the
			// internal loads.
			return Task.StartCoroutineAsTask(ExternalAssetLoader.Co_LoadExternalSceneBundleCached(bundleName, loaderId), string.Empty);
		}

		public Task LoadAllAvailableExternalAssetBundleAsync(string laoderId)
		{
			return Task.StartCoroutineAsTask(ExternalAssetLoader.Co_LoadAllExternalSceneBundlesCached(laoderId), string.Empty);
		}

		public void UnloadByLoaderIds(List<string> loaderIds)
		{
			foreach (var loaderId in loaderIds)
			{
				UnloadByLoaderId(loaderId);
			}
		}

		public void UnloadByLoaderId(string loaderId)
		{
			AssetLoader.UnloadAssetsByLoaderId(loaderId);
		}

		/// <summary>
		/// Disposes the loader and removes both event handlers, so later load and unload events no
		/// longer reach this provider.
		/// </summary>
		public void Dispose()
		{
			AssetLoader.Dispose();
			AssetLoader.OnAssetLoaded -= HandleAssetLoadedMessage;
			AssetLoader.OnBeforeAssetUnloaded -= HandleOnBeforeAssetUnloaded;
		}

		/// <summary>
		/// Assets which are loaded by an external loader (e.g. DLC loader) need to have their ownership transferred before they get unloaded.
		/// </summary>
		/// <param name="assetId">Asset identifier.</param>
		/// <param name="oldLoaderId">Old loader identifier.</param>
		/// <param name="newLoaderId">New loader identifier.</param>
		public void TransferOwnership(string assetId, string oldLoaderId, string newLoaderId)
		{
			AssetLoader.TransferOwnership(assetId, oldLoaderId, newLoaderId);
		}

		#endregion
	}
}
